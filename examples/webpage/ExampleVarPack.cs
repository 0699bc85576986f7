using System.Collections;
using System.IO;
using System.Web;
using com.dalrilia.openfoundation.util;
using com.dalrilia.uiinfrastructure.web;

namespace Dalrilia.Examples.WebPage {
    /// <summary>
    /// A var pack read from "ID.txt" in the application folder, one key=value a line. The lines
    /// reload-seconds and expire-seconds set its reload or expire timer.
    /// </summary>
    public class ExampleVarPack : BaseVarPack {

        private Hashtable values = new Hashtable();

        public override string GetVarPackID() {
            return "example";
        }

        protected override void Load() {
            Read();
            if (values.ContainsKey("reload-seconds")) {
                SetReloadInterval(int.Parse((string)values["reload-seconds"]));
            }
            if (values.ContainsKey("expire-seconds")) {
                SetExpireTimeout(int.Parse((string)values["expire-seconds"]));
            }
        }

        protected override void Reload() {
            Read();
        }

        private void Read() {
            Hashtable read = new Hashtable();
            foreach (string line in File.ReadAllLines(Path.Combine(HttpRuntime.AppDomainAppPath, GetVarPackID() + ".txt"))) {
                int eq = line.IndexOf('=');
                if (eq > 0) {
                    read[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            values = read;
        }

        protected override void ExpireContent() {
            values = new Hashtable();
        }

        protected override object GetValue(string key) {
            return values[key];
        }

        public override IXPEnumerator GetVarPackKeys() {
            return new XPEnumerator(values.Keys.GetEnumerator());
        }
    }

    /// <summary>
    /// The same kind of pack under another ID, read from expiring.txt.
    /// </summary>
    public class ExpiringVarPack : ExampleVarPack {
        public override string GetVarPackID() {
            return "expiring";
        }
    }
}
