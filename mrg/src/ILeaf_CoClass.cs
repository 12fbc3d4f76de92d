/*
 * COM-creatable ILeaf implementation; Accept ignores the visitor argument and returns false.
 */
using System;
using System.Runtime.InteropServices;
using dmsHelper;

namespace mrg
{
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]

    [ClassInterface(ClassInterfaceType.None)]
    [Guid("A7F00904-43D2-475e-9597-8CFFD412BD52")]
    [ComVisible(true)]
    public class ILeaf_CoClass : ILeaf
    {
        public bool Accept(IVisitor poVisitor)
        {
            return false;
        }
    }
}
