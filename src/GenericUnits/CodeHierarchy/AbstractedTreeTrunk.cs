using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Security;


namespace GenericUnits.CodeHierarchy
{
    /// <summary>
    /// Represents a trunk in the Abstracted tree, its means element that will contain POU or other folders
    /// they will contain "leaves" ... or AbstractedTreeElement. You may also see another subclass of AbstractedTreeElement named
    /// AbstractedTreeLeaf ... objects such as pous are considered "leaves" because they cannot contain anything in Workbench
    /// and the name pattern is simple representation of "trees"
    /// 
    /// This is a specialized child of AbstractedTreeElement
    /// </summary>
    public class AbstractedTreeTrunk : AbstractedTreeElement
    {
        /// <summary>
        /// Children keep insertion order, and that is the order they are written out.
        /// </summary>
        public List<AbstractedTreeElement> Children { get; private set; }



        /// <summary>
        /// Constructor allowing to crate a node with its name
        /// </summary>
        /// <param name="Name"></param>
        public AbstractedTreeTrunk(string Name)
            : base(Name)
        {
            // Children is never null; an empty trunk serialises with no child lines.
            Children = new List<AbstractedTreeElement>();
        }



        /// <summary>
        /// Create a subnode and add it automatically in the children list of the node
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public AbstractedTreeTrunk CreateBranch(string Name)
        {
            // The new branch is returned so callers can keep nesting under it.
            AbstractedTreeTrunk branch = new AbstractedTreeTrunk(Name);
            AddChild(branch);

            return branch;
        }



        /// <summary>
        /// Allows to add a child to the children list with parental relationship automatically set
        /// </summary>
        /// <param name="Child"></param>
        public void AddChild(AbstractedTreeElement Child)
        {
            // Parent is overwritten, not checked. A child already under another trunk gets this
            // trunk as its parent but stays in the other trunk's Children list.
            if (Child == null)
            {
                throw new InvalidOperationException("child paramenter cannot be null");
            }

            // make the element declare you as it's parent
            Child.Parent = this;
            
            // add it to the children list
            Children.Add(Child);
        }



        /// <summary>
        /// Iterate on the children to produce the text displaying the tree
        /// </summary>
        /// <returns></returns>
        protected string ChildrenCodeHieriarchy()
        {
            string childrenText = "";
            string childText;

            foreach (AbstractedTreeElement child in Children)
            {
                childText = child.ToCodeHierarchy();

                // Trunk output spans several lines. Adding a space after each inner line break
                // indents nested folders one more space per level, so a folder two levels down has
                // its lines indented by two spaces. Leaf output is a single line and needs no
                // change.
                if (child is AbstractedTreeTrunk)
                {
                    // Add an extra space
                    childText = childText.Replace("\r\n", "\r\n ");
                }

                // Each child starts on a new line with a one-space indent. An empty Children list
                // yields "".
                childrenText += "\r\n " + childText;
            }

            return childrenText;
        }



        /// <summary>
        /// Mapping to the abstract implementation to produce code hierarchy
        /// for this object
        /// </summary>
        /// <returns></returns>
        public override string ToCodeHierarchy()
        {
            // An empty folder named x gives "<Folder name=\"x\">" then a line break and
            // "</Folder>".
            string folderText = "<Folder name=\"" + SecurityElement.Escape(Name) + "\">";
            folderText += ChildrenCodeHieriarchy();
            folderText += "\r\n</Folder>";

            return folderText;
        }



        /// <summary>
        /// Read all the children of the node and add them to the
        /// calling instance as children. The file MUST have been veriied to not
        /// be corrupted in prior and that the node is the xml tag
        /// </summary>
        /// <param name="XmlCode"></param>
        protected static void FromCodeHierarchyReadChildren(ref XmlReader XmlCode, AbstractedTreeTrunk TElement, string XmlTag)
        {
            // To make sure the reader is at the position it is supposed to, do a fetch
            AbstractedTreeElement.NextXmltag(ref XmlCode);

            // Continue to read the code until we reach the end of the xml tag or the file
            while (XmlCode.Name != XmlTag || XmlCode.NodeType != XmlNodeType.EndElement)
            {
                // In case we still have a folder node, we are talking about a object containing object: a trunk
                if (XmlCode.Name == "Folder")
                {
                    // The nested call reads up to its own closing Folder tag. The advance below
                    // then moves past it, so that end tag never ends this outer loop early.
                    TElement.AddChild(AbstractedTreeTrunk.FromCodeHierarchy(ref XmlCode));
                }

                // Either we have a POU node (TT, UDT, B, SCL) or a error in the file We cannot have anything else than the previous matches
                else
                {
                    // Every tag other than Folder is read as a leaf. An unexpected tag without a
                    // language therefore throws from the leaf constructor and aborts the whole
                    // parse.
                    TElement.AddChild(AbstractedTreeLeaf.FromCodeHierarchy(ref XmlCode));
                }

                // And proceed to the next tag
                AbstractedTreeElement.NextXmltag(ref XmlCode);
            }
        }



        /// <summary>
        /// Creates the whole tree from the code hierarchy xml document.
        /// It parses the whole file and reads it, creates the nodes from it.
        /// The object is already opened by the caller. The caller should also reset the xml reader
        /// </summary>
        /// <param name="XmlCode"></param>
        /// <returns></returns>
        public static AbstractedTreeTrunk FromCodeHierarchy(ref XmlReader XmlCode)
        {
            // Attributes on the node folder are the name of the folder
            AbstractedTreeTrunk node = new AbstractedTreeTrunk(XmlCode.GetAttribute("name"));

            // Work to read the children
            FromCodeHierarchyReadChildren(ref XmlCode, node, "Folder");

            // return the processed folders ...
            return node;
        }



    }
}
