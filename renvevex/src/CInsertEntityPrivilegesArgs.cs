/*
 * An argument object that carries one security entity ID, read and written through
 * SecurityEntityID.
 */
using dmsHelper;

namespace renvevex
{
    internal class CInsertEntityPrivilegesArgs : IArguments
    {
        private int mlSecurityEntityID;
        public int SecurityEntityID
        {
            get
            { return mlSecurityEntityID; }
            set
            { mlSecurityEntityID = value; }
        }
    }
}
