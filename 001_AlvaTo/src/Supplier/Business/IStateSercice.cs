/*
 * Declares a single parameterless method that returns a string.
 */
namespace AlvaTo.Supplier.Business
{
    public interface IStateSercice
    {
        string TestMethod();
    }
}
