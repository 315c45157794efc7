// Stand-in for the Elrora licensing library (ExtendedLicense, Limit, TrialLimit, BetaLimit, the
// licence provider and the licence dialog) that Zennetia's SyraLorLicense and its limits are built
// on. The library is not available here: this stand-in holds no keys and grants nothing. Its
// provider finds no licence for any type, so LicenseManager.Validate fails and every licence
// check of SyraLorLicense refuses.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml;

namespace Elrora.Licensing
{
    /// <summary>A licence with its named values and limits.</summary>
    public class ExtendedLicense : System.ComponentModel.License
    {
        private readonly string key;
        private readonly Limit[] limits;

        public ExtendedLicense(string key, LicenseValuesCollection values, params Limit[] limits)
        {
            this.key = key;
            Values = values ?? new LicenseValuesCollection();
            this.limits = limits ?? new Limit[0];
            foreach (Limit limit in this.limits)
            {
                limit.License = this;
            }
        }

        public override string LicenseKey { get { return key; } }
        public LicenseValuesCollection Values { get; private set; }
        public string Organization { get { return Values["Organization"]; } }
        public bool IsTrial { get { return GetLimit(typeof(TrialLimit)) != null; } }
        public DateTime LocalValidated { get; set; }
        public DateTime RemoteValidated { get; set; }
        /// <summary>Why the licence was found invalid, set by the limit that refused it.</summary>
        public string InvalidReason { get; set; }

        public Limit GetLimit(Type limitType)
        {
            foreach (Limit limit in limits)
            {
                if (limitType.IsInstanceOfType(limit))
                {
                    return limit;
                }
            }
            return null;
        }

        public override void Dispose()
        {
        }
    }

    /// <summary>The named values of a licence.</summary>
    public class LicenseValuesCollection : NameValueCollection
    {
    }

    /// <summary>A condition a licence must meet; subclasses say which.</summary>
    public abstract class Limit
    {
        /// <summary>The licence the limit belongs to.</summary>
        public ExtendedLicense License { get; internal set; }

        public abstract string Description { get; }
        public abstract string Name { get; }

        public virtual bool IsValid(LicenseContext context, Type type, object instance)
        {
            return IsLicenseValid(context, type, instance);
        }

        public virtual bool IsLicenseValid(LicenseContext context, Type type, object instance)
        {
            return false;
        }

        public virtual bool LoadFromXml(XmlNode limitNode)
        {
            return MatchesConfigNode(limitNode);
        }

        public virtual XmlNode SaveToXml(XmlNode doc)
        {
            return CreateConfigNode(doc);
        }

        public virtual bool MatchesConfigNode(XmlNode node)
        {
            return IsXmlNodeAlist(node, Name);
        }

        public virtual XmlNode CreateConfigNode(XmlNode parent)
        {
            return CreateLimitTypeNode(parent, Name);
        }

        /// <summary>Whether the node is a Limit element of the given type.</summary>
        protected bool IsXmlNodeAlist(XmlNode node, string limitType)
        {
            return node != null && node.Name == "Limit" && node.Attributes != null
                && node.Attributes["type"] != null && node.Attributes["type"].Value == limitType;
        }

        /// <summary>Appends a Limit element of the given type to the node and returns it.</summary>
        protected XmlNode CreateLimitTypeNode(XmlNode parent, string limitType)
        {
            XmlDocument document = parent as XmlDocument ?? parent.OwnerDocument;
            XmlElement limitNode = document.CreateElement("Limit");
            limitNode.SetAttribute("type", limitType);
            parent.AppendChild(limitNode);
            return limitNode;
        }
    }

    /// <summary>Limits a licence to a trial period ending at Ends.</summary>
    public class TrialLimit : Limit
    {
        public DateTime Ends { get; set; }
        public override string Description { get { return "Trial period"; } }
        public override string Name { get { return "Trial"; } }

        public override bool IsLicenseValid(LicenseContext context, Type type, object instance)
        {
            return DateTime.UtcNow < Ends;
        }
    }

    /// <summary>Marks a licence for beta versions.</summary>
    public class BetaLimit : Limit
    {
        public override string Description { get { return "Beta version"; } }
        public override string Name { get { return "Beta"; } }
    }
}

namespace Elrora.Licensing.Encryption
{
}

namespace Support
{
    /// <summary>
    /// The licence provider named on SyraLorLicense. No licence is installed with this stand-in,
    /// so it finds none: it refuses every type.
    /// </summary>
    internal class LicenseProvider : System.ComponentModel.LicenseProvider
    {
        public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (allowExceptions)
            {
                throw new LicenseException(type, instance, string.Format("No valid license found for {0}", type.FullName));
            }
            return null;
        }
    }

    /// <summary>
    /// Tells the user why the licence check failed. Headless, it writes the message to the error
    /// output instead of opening a window, so a server or test run never blocks on it.
    /// </summary>
    internal class LicenseDialog
    {
        private readonly string message;
        private readonly string details;
        private readonly System.Reflection.Assembly assembly;

        public LicenseDialog(string message, string details, System.Reflection.Assembly assembly)
        {
            this.message = message;
            this.details = details;
            this.assembly = assembly;
        }

        public System.Windows.Forms.DialogResult ShowDialog()
        {
            Console.Error.WriteLine("{0}: license check failed: {1} {2}", assembly.GetName().Name, message, details);
            return System.Windows.Forms.DialogResult.Cancel;
        }
    }
}
