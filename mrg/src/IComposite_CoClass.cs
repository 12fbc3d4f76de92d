/*
 * COM-creatable IComposite implementation whose Accept ignores the visitor it is given and returns
 * false.
 */
using System;
using System.Runtime.InteropServices;
using dmsHelper;

namespace mrg
{
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]

    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(dmsHelper.IComposite))]
    [Guid("A734B855-52CD-4ec6-B62F-932A5D9D213D")]
    [ComVisible(true)]
    public class IComposite_CoClass : IComposite
    {
        public bool Accept(IVisitor poVisitor)
        {
            return false;
        }
    }
}
