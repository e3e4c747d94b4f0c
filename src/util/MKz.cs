/*
 * Extension helpers for lists, chiefly a copy of a list in which each element is cloned through
 * ICloneable rather than shared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

using System.Web;
using System.Drawing.Imaging;
using System.Security.Cryptography;


namespace SelveZa.util
{
    public static class MKz
    {
        public static List<T> Clone<T>(this List<T> source)
                       where T : ICloneable
        {
            List<T> destination = new List<T>(source.Count);
            foreach (T item in source)
            {
                // Clone returns object, so the cast back to T is needed; a null element would
                // throw here.
                destination.Add((T)item.Clone());
            }
            return destination;
        }
        public static void Print(this int i)
        {

        }
    }
}
