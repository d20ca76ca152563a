/*
 * Declares a formatter that turns one untyped value into another.
 */
namespace AlvaTo.Exporter
{
    public interface IFormatter
    {
        object Format(object value);
    }
}
