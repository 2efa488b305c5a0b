/*
 * Holds an amount made of several currency parts and combines them without converting. Add, Sub
 * and Times each return a new Money built from a clone or a fresh list, leaving both operands
 * unchanged. Collect converts every part into one currency only when called, using rates from a
 * Bank. Parts in the same currency are never merged, so a value may hold several entries per
 * currency.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BranoRen
{
    /// <summary>
    /// 复合金额
    /// </summary>
    public class Money : ICloneable
    {
        public Money()
        {
            _units = new List<MoneyUnit>(10);
        }

        public virtual object Clone()
        {
            Money x = new Money();
            foreach (MoneyUnit m in _units)
            {
                x._units.Add((MoneyUnit)m.Clone());
            }
            return x;
        }

        public void Append(Currency c, decimal v)
        {
            _units.Add(new MoneyUnit(c, v));
        }

        /// <summary>
        /// 简单的复合金额相加，不考虑兑换因素
        /// 如果添加组里含有相同的币种也不考虑。
        /// </summary>
        /// <param name="x"></param>
        public Money Add(Money x)
        {
            Money y = (Money)this.Clone();
            if (x._units == null || x._units.Count == 0) return y;
            foreach (MoneyUnit m in x._units)
            {
                // Parts are appended, not merged: {USD 10} plus {USD 5} gives two parts, USD 10
                // and USD 5, which Collect later adds after applying each one's rate.
                y._units.Add(m);
            }
            return y;
        }

        public Money Sub(Money x)
        {
            Money y = (Money)this.Clone();
            if (x._units == null || x._units.Count == 0) return y;
            foreach (MoneyUnit m in x._units)
            {
                // Subtraction stores the other value's parts negated, so {USD 10} minus {USD 4}
                // holds USD 10 and USD -4.
                y._units.Add(new MoneyUnit(m.Curr, -m.Val));
            }
            return y;
        }


        public Money Times(decimal x)
        {
            Money y = new Money();
            foreach (MoneyUnit m in _units)
            {
                y._units.Add(new MoneyUnit(m.Curr, m.Val * x));
            }
            return y;
        }

        /// <summary>
        /// 将复合金额换算到一种币种，
        /// 返回换算后的值。
        /// </summary>
        /// <param name="bk"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        public decimal Collect(Bank bk, Currency c)
        {
            decimal sum = new decimal(0);
            foreach (MoneyUnit m in _units)
            {
                // Each part is multiplied by the rate from its own currency to c; an empty Money
                // yields 0.
                sum += m.Val * bk.ExchangeRate(m.Curr, c);
            }
            return sum;
        }


        private class MoneyUnit : ICloneable
        {
            public MoneyUnit(Currency curr, decimal val)
            {
                _curr = curr;
                _val = val;
            }

            public Currency Curr
            {
                get { return _curr; }
            }

            public decimal Val
            {
                get { return _val; }
            }

            public object Clone()
            {
                return new MoneyUnit(_curr, _val);
            }

            private Currency _curr;

            private decimal _val;
        }


        private IList<MoneyUnit> _units;
    }
}
