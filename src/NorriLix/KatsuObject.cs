/*
 * Keeps an object in step with its JSON text: Init fills this instance's fields from parsed JSON
 * and stores the text and its hash, GetJson reserializes, and RefreshCode rehashes the stored
 * text, needed after GetJson since that does not update code.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace NorriLix
{
    // Base class for object designed to share between devices & server
    public class KatsuObject
    {
        protected string json;
        protected int code;

        public void Init(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            var profile = JsonUtility.FromJson(json, GetType());
            // Copies field values from the freshly parsed instance onto this one, so existing
            // references to this object see the data.
            GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).ToList().ForEach(f => f.SetValue(this, f.GetValue(profile)));
            this.json = json;
            this.code = json.GetHashCode();
        }

        public string GetJson()
        {
            json = JsonUtility.ToJson(this);
            return json;
        }

        public string GetHash()
        {
            return code.ToString();
        }

        public void RefreshCode()
        {
            code = json.GetHashCode();
        }
    }
}
