/*
 * Checks that a device tree written with ToCodeHierarchy and read back with
 * FromCodeHierarchyString keeps its device attributes, its folder nesting, the order of its
 * children and every leaf attribute. It also checks that a device with no folders reads back
 * empty, that two inputs read as null rather than as a tree, and that a leaf with no language
 * attribute takes its language from its tag name.
 */
using System.Linq;
using GenericUnits.CodeHierarchy;
using Xunit;

namespace GenericUnits.Tests
{
    public class CodeHierarchyTests
    {
        [Fact]
        public void WrittenHierarchyReadsBack()
        {
            // The later assertion maps the arguments: "V14" is WorkbenchVersion, "Plant" is Name,
            // "PLC_1" is DeviceName, "CPU 1516" is CPUType and "A" is Extension.
            AbstractedTreeDevice device = AbstractCodeHierarchy.NewDevice("V14", "Plant", "PLC_1", "CPU 1516", "A");
            AbstractedTreeTrunk motors = device.CreateBranch("Program").CreateBranch("Motors");
            // The user name holds an ampersand, so the round trip also carries a character that
            // xml must escape.
            motors.AddChild(new AbstractedTreeLeaf("Motor", "SCL", "FB", true, "Motor.xml", "Motor.scl", "Motor & Co"));
            device.CreateBranch("Tags").AddChild(new AbstractedTreeLeaf("Tags", "TT", "TT", XmlFilename: "Tags.xml"));
            // Main is added to the device after the two branches, so it must read back as the
            // third child.
            device.AddChild(new AbstractedTreeLeaf("Main", "LAD", "OB", XmlFilename: "Main.xml"));

            AbstractedTreeDevice read = AbstractCodeHierarchy.FromCodeHierarchyString(device.ToCodeHierarchy());

            Assert.Equal(new[] { "Plant", "PLC_1", "CPU 1516", "V14", "A" },
                new[] { read.Name, read.DeviceName, read.CPUType, read.WorkbenchVersion, read.Extension });
            Assert.Equal(device.PortalTarget, read.PortalTarget);
            // No version is passed to NewDevice, so "2.1" must come from writing or reading, not
            // from the test data.
            Assert.Equal("2.1", read.Version);

            AbstractedTreeTrunk program = Assert.IsType<AbstractedTreeTrunk>(read.Children[0]);
            // Single() fails if either level reads back with more than one child.
            AbstractedTreeLeaf motor = Assert.IsType<AbstractedTreeLeaf>(((AbstractedTreeTrunk)program.Children.Single()).Children.Single());
            Assert.Equal("Motors", motor.Parent.Name);
            Assert.Equal(new[] { "Motor", "SCL", "FB", "Motor.xml", "Motor.scl", "Motor & Co" },
                new[] { motor.Name, motor.Language, motor.Type, motor.XmlFilename, motor.SclFilename, motor.UserName });
            Assert.True(motor.IsProtected);

            AbstractedTreeLeaf tags = Assert.IsType<AbstractedTreeLeaf>(((AbstractedTreeTrunk)read.Children[1]).Children.Single());
            Assert.Equal(new[] { "Tags", "TT", "TT", "Tags.xml" }, new[] { tags.Name, tags.Language, tags.Type, tags.XmlFilename });
            // The tags leaf was built without the protected flag and with language "TT", so both
            // flags must read back false.
            Assert.False(tags.IsSCL || tags.IsProtected);
            Assert.Equal("Main", Assert.IsType<AbstractedTreeLeaf>(read.Children[2]).Name);
        }

        [Fact]
        public void DeviceWithoutFoldersReadsBack()
        {
            AbstractedTreeDevice read = AbstractCodeHierarchy.FromCodeHierarchyString(AbstractCodeHierarchy.NewDevice("V14", "Plant", "PLC_1").ToCodeHierarchy());

            Assert.Equal(new[] { "Plant", "PLC_1" }, new[] { read.Name, read.DeviceName });
            Assert.Empty(read.Children);
        }

        /// <summary>
        /// Both inputs must read as null without throwing: the FB leaf states no language, and FB
        /// is not a UnitLanguage value, while the second device is self-closing.
        /// </summary>
        [Theory]
        [InlineData("<Device name=\"PLC\"><Folder name=\"F\"><FB name=\"Main\" file=\"Main.xml\" /></Folder></Device>")]
        [InlineData("<Device name=\"PLC\" />")]
        public void UnreadableHierarchyGivesNull(string Content)
        {
            Assert.Null(AbstractCodeHierarchy.FromCodeHierarchyString(Content));
        }

        [Fact]
        public void LeafWithoutLanguageTakesItFromItsTag()
        {
            AbstractedTreeDevice read = AbstractCodeHierarchy.FromCodeHierarchyString(
                "<Device name=\"PLC\"><Folder name=\"F\"><UDT name=\"Type\" file=\"Type.xml\" /></Folder></Device>");

            // The tag UDT matches the UnitLanguage value of that name, which becomes the language.
            Assert.Equal("UDT", ((AbstractedTreeLeaf)((AbstractedTreeTrunk)read.Children[0]).Children[0]).Language);
        }
    }
}
