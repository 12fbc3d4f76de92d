/*
 * COM-creatable IVisitor implementation whose Visit, VisitEnter and VisitLeave each ignore the
 * leaf or composite passed to them and return false.
 */
using System;
using System.Runtime.InteropServices;
using dmsHelper;

namespace mrg
{
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]

    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(dmsHelper.IVisitor))]
    [Guid("C3683F35-2B50-4f31-AD35-FA36FCA8378C")]
    [ComVisible(true)]
    public class IVisitor_CoClass : IVisitor
    {
        public bool Visit(ILeaf poLeaf)
        {
            return false;
        }

        public bool VisitEnter(IComposite poComposite)
        {
            return false;
        }

        public bool VisitLeave(IComposite poComposite)
        {
            return false;
        }
    }
}
