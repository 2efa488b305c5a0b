/*
 * Keeps a shared registry of currencies, each identified by its id code. AddAvailable registers an
 * entry under a lock and ignores ids already present. Find returns the registered instance for an
 * id or throws, so an id must be registered before it can be looked up. Equality and hashing use
 * the id alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BranoRen
{
    /// <summary>
    /// 币别
    /// </summary>
    public class Currency
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="id"></param>
        /// <param name="desc"></param>
        private Currency(string id, string desc)
        {
            this._id = id;
            this._desc = desc;
        }

        /// <summary>
        /// 币别编码
        /// </summary>
        public string id { get { return this._id; } }
        /// <summary>
        /// 币别名称
        /// </summary>
        public string desc { get { return this._desc; } }

        public override bool Equals(object obj)
        {
            // Results 0 and 1 from SysUtil.ObjEquals settle the comparison directly; any other
            // result falls through to the id comparison, which casts obj to Currency.
            switch (SysUtil.ObjEquals(this, obj))
            {
                case 0: return false;
                case 1: return true;
            }

            Currency other = (Currency)obj;
            return other._id.Equals(this._id);
        }

        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }

        /// <param name="currid"></param>
        /// <returns></returns>
        public static Currency Find(string currid)
        {
            foreach (Currency x in _all)
            {
                if (x._id.Equals(currid)) return x;
            }
            // Ids that were never registered end here instead of returning null.
            throw new Exception(string.Format("Not supported currency:{0}", currid));
        }

        /// <param name="currId"></param>
        /// <param name="desc"></param>
        public static void AddAvailable(string currId, string desc)
        {
            lock (typeof(Currency))
            {
                Currency aCurr = new Currency(currId, desc);
                // Contains goes through Equals, so re-adding an existing id with a different desc
                // keeps the first entry and its desc.
                if (!_all.Contains(aCurr)) _all.Add(aCurr);
            }
        }

        private static IList<Currency> _all = new List<Currency>(20);
        private string _id;
        private string _desc;

    }
}
