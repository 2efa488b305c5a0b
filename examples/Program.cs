/*
 * Runs a console walk through several library calls and prints each result. First it registers two
 * currencies and builds a price holding amounts in both. It then doubles the price and passes it,
 * with a fixed-rate bank, to Collect for CNY. Next it prints a temperature colour, an encrypted
 * string and its decryption, a hash, a column word and a week-in-month number. Last it serializes
 * a one-row DataSet and reads the value back from the copy.
 */
using System;
using System.Data;
using BranoRen;

namespace BranoRen.Example
{
    /// <summary>
    /// A few of the calls a page makes, none of which needs a server.
    /// </summary>
    public class Program
    {
        /// <summary>A bank that changes one USD into seven CNY.</summary>
        private class FixedBank : Bank
        {
            public decimal ExchangeRate(Currency c1, Currency c2)
            {
                // Gives 1 for the same currency, 7 when the source id is USD, and 1/7 otherwise,
                // so CNY to USD gives about 0.142857; any other differing pair also falls into the
                // 1/7 branch.
                return c1.Equals(c2) ? 1m : (c1.id == "USD" ? 7m : 1m / 7m);
            }
        }

        public static void Main()
        {
            Currency.AddAvailable("USD", "US dollar");
            Currency.AddAvailable("CNY", "Renminbi");
            Money price = new Money();
            price.Append(Currency.Find("USD"), 12.5m);
            price.Append(Currency.Find("CNY"), 30m);
            Console.WriteLine("Price in CNY: {0}", price.Times(2).Collect(new FixedBank(), Currency.Find("CNY")));

            Console.WriteLine("Colour of 22.5 degrees: {0}", new Temperature(22.5f).TemperatureColor);

            string code = SystemFunction.EnCryptString("user42");
            Console.WriteLine("EnCryptString(user42): {0} -> {1}", code, SystemFunction.DeCryptString(code));
            Console.WriteLine("StringHasher.Hash(abc): {0}", StringHasher.Hash("abc"));

            Console.WriteLine("Column 28: {0}", SystemFunction.GetWords2(28));
            Console.WriteLine("Week of 2026-12-10 in its month: {0}", SystemFunction.GetDateInMonthWeek(new DateTime(2026, 12, 10)));

            DataSet ds = new DataSet();
            DataTable dt = ds.Tables.Add("orders");
            dt.Columns.Add("qty", typeof(int));
            dt.Rows.Add(3);
            // Reading the quantity from the deserialized copy shows whether the value 3 came
            // through the byte round trip.
            DataSet copy = SysUtil.DeserializeDataSet2<DataSet>(SysUtil.SerializeDataSet2(ds));
            Console.WriteLine("Round-tripped qty: {0}", copy.Tables["orders"].Rows[0]["qty"]);
        }
    }
}
