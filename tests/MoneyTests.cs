/*
 * Checks Money's multi-currency arithmetic, collected into one currency through a Bank that the
 * caller supplies. It also checks Currency's lookup and equality, and Temperature's color scale.
 * Currencies are registered through static Currency.AddAvailable calls.
 */
using System;
using BranoRen;
using Xunit;

namespace BranoRen.Tests
{
    public class MoneyTests
    {
        /// <summary>A caller's bank: one USD is seven CNY.</summary>
        private class FixedBank : Bank
        {
            public decimal ExchangeRate(Currency c1, Currency c2)
            {
                // The same currency needs no conversion; otherwise USD converts at 7 and any other
                // currency at 1/7.
                if (c1.Equals(c2)) return 1m;
                return c1.id == "USD" ? 7m : 1m / 7m;
            }
        }

        [Fact]
        public void MoneyCollectsSeveralCurrenciesThroughTheBank()
        {
            Currency.AddAvailable("USD", "US dollar");
            Currency.AddAvailable("CNY", "Renminbi");
            Currency usd = Currency.Find("USD"), cny = Currency.Find("CNY");
            Money a = new Money();
            a.Append(usd, 10m);
            Money b = new Money();
            b.Append(cny, 5m);
            // Collected in CNY, 10 USD × 7 + 5 CNY = 75. Sub gives 70 − 5 = 65, and Times(2)
            // doubles 75 to 150.
            Assert.Equal(75m, a.Add(b).Collect(new FixedBank(), cny));
            Assert.Equal(65m, a.Sub(b).Collect(new FixedBank(), cny));
            Assert.Equal(150m, a.Add(b).Times(2m).Collect(new FixedBank(), cny));
            // The clone must be independent: appending to the copy brings it to 11 and leaves a at
            // 10.
            Money copy = (Money)a.Clone();
            copy.Append(usd, 1m);
            Assert.Equal(10m, a.Collect(new FixedBank(), usd));
            Assert.Equal(11m, copy.Collect(new FixedBank(), usd));
            Assert.Equal(10m, a.Add(new Money()).Collect(new FixedBank(), usd));
        }

        [Fact]
        public void CurrencyIsFoundAndComparedByIdOnly()
        {
            Currency.AddAvailable("EUR", "Euro");
            // Registering an id a second time keeps the first description.
            Currency.AddAvailable("EUR", "Euro again");
            Currency eur = Currency.Find("EUR");
            Assert.Equal("Euro", eur.desc);
            Assert.False(eur.Equals(null));
            // Equals is expected to return false for null and for a plain string, even one equal
            // to the id.
            Assert.False(eur.Equals("EUR"));
            Assert.Throws<Exception>(() => Currency.Find("XXX"));
        }

        [Theory]
        [InlineData(5f, "#66ccff")]
        [InlineData(-20f, "#ffffff")]
        [InlineData(50f, "#666666")]
        public void TemperatureColorFollowsTheScale(float value, string color)
        {
            Assert.Equal(color, new Temperature(value).TemperatureColor);
        }
    }
}
