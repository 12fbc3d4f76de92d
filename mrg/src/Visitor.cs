/*
 * Visitor contract for walking a tree: leaves receive Visit, and composites are bracketed by
 * VisitEnter and VisitLeave.
 */
namespace mrg
{

    public interface IVisitor
    {
        bool Visit(ILeaf poLeaf);
        bool VisitEnter(IComposite poComposite);
        bool VisitLeave(IComposite poComposite);
    }


    public interface ILeaf
    {
        bool Accept(IVisitor poVisitor);
    }

    public interface IComposite
    {
        bool Accept(IVisitor poVisitor);
    }
}
