/*
 * Declares a source of exchange rates between two Currency values.
 */
namespace BranoRen
{
    public interface Bank
    {
        decimal ExchangeRate(Currency c1, Currency c2);
    }
}
