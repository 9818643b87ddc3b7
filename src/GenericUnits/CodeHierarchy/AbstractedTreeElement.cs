using System.Xml;

namespace GenericUnits.CodeHierarchy
{
    /// <summary>
    /// Base of every element of the abstracted tree: trunks (folders, devices) and leaves (POUs)
    /// </summary>
    public abstract class AbstractedTreeElement
    {
        /// <summary>
        /// Name of the element
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Trunk containing the element, null for the root
        /// </summary>
        public AbstractedTreeTrunk Parent { get; internal set; }



        /// <summary>
        /// Creates an element with its name
        /// </summary>
        /// <param name="Name"></param>
        protected AbstractedTreeElement(string Name)
        {
            this.Name = Name;
        }



        /// <summary>
        /// Returns the code hierarchy xml representation of the element
        /// </summary>
        /// <returns></returns>
        public abstract string ToCodeHierarchy();



        /// <summary>
        /// Moves the reader to the next element or end element, passing over the declaration,
        /// whitespaces and comments. Throws at the end of the input, which must never be reached
        /// before the end of the element being read
        /// </summary>
        /// <param name="XmlCode"></param>
        public static void NextXmltag(ref XmlReader XmlCode)
        {
            do
            {
                if (!XmlCode.Read())
                {
                    throw new XmlException("Unexpected end of the code hierarchy");
                }
            }
            while (XmlCode.NodeType != XmlNodeType.Element && XmlCode.NodeType != XmlNodeType.EndElement);
        }
    }
}
