using System;
using System.Linq;
using System.Xml;
using System.Security;

namespace GenericUnits.CodeHierarchy
{
    /// <summary>
    /// Represents a "leaf" in the Abstracted Tree, its means POU or leaf-like object such as folders. 
    /// POU are considered leaves because they cannot contain any other type of objects ... or AbstractedTreeElement
    /// 
    /// This is a specialization of AbstractedTreeElement with specific properties for POUs when compared to 
    /// AbstractedTreeTrunk
    /// </summary>
    public class AbstractedTreeLeaf : AbstractedTreeElement
    {
        /// <summary>
        /// All leaf properties are set only by the constructor.
        /// </summary>
        public string Language { get; private set; }
        public string Type { get; private set; }
        public string XmlFilename { get; private set; }
        public string SclFilename { get; private set; }
        public string UserName { get; private set; }



        /// <summary>
        /// Is the leaf a SCL code ?
        /// </summary>
        public bool IsSCL
        {
            get
            {
                // SCL status depends only on a non-empty SclFilename, not on Language.
                return !String.IsNullOrEmpty(SclFilename);
            }
        }

        /// <summary>
        /// Is the leaf a protected leaf (or KH protected)
        /// </summary>
        public bool IsProtected { get; private set; }

        /// <summary>
        /// Basic constructor of the AbstractedTreeElement, the name is often used to create it on Portal
        /// 
        /// Language and type should neither be null nor empty
        /// 
        /// IsKnowHowProtected assumes false as default value 
        /// XmlFilename and SclFilename might be npt provided in certains case (object not eported)
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Language"></param>
        /// <param name="Type"></param>
        /// <param name="KnowHowProtected"></param>
        public AbstractedTreeLeaf(
            string Name,
            string Language,
            string Type,
            bool KnowHowProtected = false,
            string XmlFilename = null,
            string SclFilename = null,
            string UserName = null)
            : base(Name)
        {
            // Name is not checked here. A null Name throws NullReferenceException at the UserName
            // comparison below.
            if(String.IsNullOrEmpty(Language) || String.IsNullOrEmpty(Type))
            {
                throw new InvalidOperationException("Neither of the following parameters should be null or empty: name, langage, type");
            }

            this.Language = Language;
            this.Type = Type;
            this.XmlFilename = XmlFilename;
            this.SclFilename = SclFilename;
            this.IsProtected = KnowHowProtected;

            // If the name of the object is the same that its username, do not save the username
            // It is not relevant
            if(Name.Equals(UserName))
            {
                // A UserName equal to Name is dropped. ToCodeHierarchy then omits the attribute,
                // and reading it back gives null again, so the round trip is stable.
                this.UserName = null;
                return;
            }

            this.UserName = UserName;
        }



        /// <summary>
        /// Convert the node to its Code hierarchy representation
        /// </summary>
        /// <returns></returns>
        public override string ToCodeHierarchy()
        {
            // The tag is Type upper-cased, so a leaf read from a "tt" tag is written as "TT".
            // Without XmlFilename, exportstate is "error" and the file attribute is omitted.
            return "<"+ SecurityElement.Escape(Type.ToUpper()) + 
                " name=\"" + SecurityElement.Escape(Name) + "\"" +
                " language=\"" + SecurityElement.Escape(Language) + "\"" +
                " exportstate=\"" + (String.IsNullOrEmpty(XmlFilename) ? "error" : "ok") + "\"" +
                (String.IsNullOrEmpty(XmlFilename) ? "" : " file=\"" + SecurityElement.Escape(XmlFilename) + "\"") +
                (IsSCL ? " sclsource=\"" + SecurityElement.Escape(SclFilename) + "\"" : "")+
                " protected=\"" + (IsProtected ? "yes" : "no")+ "\"" + 
                (UserName == null ? " " : " username=\"" + SecurityElement.Escape(UserName) + "\" ")+
                "/>";
        }



        /// <summary>
        /// Create the object from its code hierarchy representation
        /// </summary>
        /// <param name="XmlCode"></param>
        /// <returns></returns>
        public static AbstractedTreeLeaf FromCodeHierarchy(ref XmlReader XmlCode)
        {
            // Try to get the language
            string language = XmlCode.GetAttribute("language");

            // Try to get the Know How protection state (by default, false)
            bool kh = XmlCode.GetAttribute("protected") != null && XmlCode.GetAttribute("protected").Equals("yes");

            // If no language is stated, evaluation is done from the tag name
            if (String.IsNullOrEmpty(language))
            {
                // The fallback matches only the exact, case-sensitive TT and UDT enum names. Any
                // other tag without a language leaves it null, and the constructor throws
                // InvalidOperationException.
                string tagName = XmlCode.Name;

                if (tagName.Equals(UnitLanguage.TT.ToString()))
                {
                    language = UnitLanguage.TT.ToString();
                }
                else if (tagName.Equals(UnitLanguage.UDT.ToString()))
                {
                    language = UnitLanguage.UDT.ToString();
                }
            }

            // The tag name itself becomes Type. "protected" counts only when it is exactly "yes";
            // any other value or absence gives false.
            return new AbstractedTreeLeaf(
                XmlCode.GetAttribute("name"),
                language,
                XmlCode.Name,
                kh,
                XmlCode.GetAttribute("file"),
                XmlCode.GetAttribute("sclsource"),
                XmlCode.GetAttribute("username"));
        }
    }

}
