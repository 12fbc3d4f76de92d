namespace LibDmsSvr20
{
    public interface ITemplate
    {
    }
}
