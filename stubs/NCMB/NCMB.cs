// Stand-in for the NIFTY Cloud mobile backend SDK's queries (NCMB), over an in-memory table the Player seeds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NCMB
{
    public class NCMBObject
    {
        /// <summary>The stand-in backend's data: class name to its rows. The Player seeds it.</summary>
        public static readonly Dictionary<string, List<NCMBObject>> Tables = new Dictionary<string, List<NCMBObject>>();

        readonly Dictionary<string, object> fields = new Dictionary<string, object>();
        public string ClassName { get; private set; }

        public NCMBObject(string className) { ClassName = className; }

        public object this[string key]
        {
            get { object value; return fields.TryGetValue(key, out value) ? value : null; }
            set { fields[key] = value; }
        }
    }

    public class NCMBException : Exception
    {
        public NCMBException(string message) : base(message) { }
    }

    public delegate void NCMBQueryCallback<T>(List<T> objects, NCMBException error);

    public class NCMBQuery<T> where T : NCMBObject
    {
        readonly string className;
        readonly List<Func<T, bool>> conditions = new List<Func<T, bool>>();

        public NCMBQuery(string className) { this.className = className; }

        public NCMBQuery<T> WhereNotEqualTo(string key, object value)
        {
            conditions.Add(o => !Equals(o[key], value));
            return this;
        }

        /// <summary>Answers on the next engine frame, as the network call would.</summary>
        public void FindAsync(NCMBQueryCallback<T> callback)
        {
            List<NCMBObject> rows;
            List<T> found = NCMBObject.Tables.TryGetValue(className, out rows)
                ? rows.OfType<T>().Where(o => conditions.All(c => c(o))).ToList() : new List<T>();
            Action answer = null;
            answer = () => { UnityEngine.EngineLoop.Updated -= answer; callback(found, null); };
            UnityEngine.EngineLoop.Updated += answer;
        }
    }
}
