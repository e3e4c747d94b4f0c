/*
 * A Json.NET date converter that passes every value, DateTime or not, to
 * IsoDateTimeConverter.WriteJson. Its output is therefore the same as the base class, using the
 * same DateTimeFormat and culture settings.
 */
using System;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using SelveZa.util;

namespace SelveZa.json
{
    public class NIsoDateTimeConverter : IsoDateTimeConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            DateTime dt = value is DateTime ? (DateTime)value : new DateTime();
            if (value is DateTime)
            {
                base.WriteJson(writer, value, serializer);
            }
            else
            {
                base.WriteJson(writer, value, serializer);
            }
        }
    }
}
