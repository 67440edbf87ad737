using System.Collections.Generic;
using System.Globalization;
using Models;
using UnityEngine;

namespace Common
{
    /// <summary>
    /// Conversions between table values, event strings, save models and engine values. Numbers in
    /// strings are read and written with the invariant culture; a missing (null) number counts as
    /// 0 and a missing list as an empty one.
    /// </summary>
    public static class Converter
    {
        public static int ToInt32(int value)
        {
            return value;
        }

        public static int ToInt32(int? value)
        {
            return value ?? 0;
        }

        public static int ToInt32(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return 0;
            }
            return int.Parse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Keeps a missing value missing, where ToInt32 would make it 0.
        /// </summary>
        public static int? ToInt32Nullable(int? value)
        {
            return value;
        }

        public static float ToFloat(int value)
        {
            return value;
        }

        public static float ToFloat(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return 0f;
            }
            return float.Parse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static bool ToBoolean(bool value)
        {
            return value;
        }

        /// <summary>
        /// Table flags: any value but 0 is true.
        /// </summary>
        public static bool ToBoolean(int value)
        {
            return value != 0;
        }

        public static bool ToBoolean(int? value)
        {
            return ToBoolean(ToInt32(value));
        }

        /// <summary>
        /// Event strings: "True" or "False" in any case, or a number where any but 0 is true.
        /// </summary>
        public static bool ToBoolean(string value)
        {
            if (bool.TryParse(value?.Trim(), out bool result))
            {
                return result;
            }
            return ToInt32(value) != 0;
        }

        /// <summary>
        /// "x,y,z" as the item table keeps hand offsets and ToString writes positions.
        /// </summary>
        public static Vector3 ToVector3(string value)
        {
            string[] parts = value.Trim('(', ')', ' ').Split(',');
            return new Vector3(ToFloat(parts[0]), ToFloat(parts[1]), ToFloat(parts[2]));
        }

        public static Vector3 ToVector3(Vector3Data value)
        {
            return value.ToVector3();
        }

        public static Quaternion ToQuaternion(QuaternionData value)
        {
            return value.ToQuaternion();
        }

        public static Vector3Data ToVector3Data(Vector3 value)
        {
            return new Vector3Data(value.x, value.y, value.z);
        }

        public static QuaternionData ToQuaternionData(Quaternion value)
        {
            return new QuaternionData(value.x, value.y, value.z, value.w);
        }

        /// <summary>
        /// "x,y,z" with two decimals, the key that ties a placed object to its save record: the
        /// same position always gives the same text.
        /// </summary>
        public static string ToString(Vector3 value)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:F2},{1:F2},{2:F2}", value.x, value.y, value.z);
        }

        public static List<ItemData> ToItemDataList(List<Item> items)
        {
            var result = new List<ItemData>();
            if (items == null)
            {
                return result;
            }
            foreach (var item in items)
            {
                result.Add(item.ToItemData());
            }
            return result;
        }

        /// <summary>
        /// Each entry becomes a full item from the item table with the saved amount and life.
        /// </summary>
        public static List<Item> ToItemList(List<ItemData> itemDatas)
        {
            var result = new List<Item>();
            if (itemDatas == null)
            {
                return result;
            }
            foreach (var itemData in itemDatas)
            {
                result.Add(new Item(itemData));
            }
            return result;
        }
    }
}
