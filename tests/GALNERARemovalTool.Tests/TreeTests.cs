/*
 * Exercises TreeNode, a plain tree with search, depth, height, removal and a console print. It
 * also exercises TreeNodeViewModel, which adds three-state checks and enabled states that pass
 * between parents and children, including when it wraps a TreeNode built beforehand.
 */
using System;
using System.IO;
using GALNERARemovalToolLib.DataStructure;
using GALNERARemovalToolLib.ViewModels;
using Xunit;

namespace GALNERARemovalTool.Tests
{
    public class TreeTests
    {
        [Fact]
        public void J13_TreeNodeAddsRemovesFindsMeasuresAndPrints()
        {
            var root = new TreeNode<string>("root");
            var a = root.AddChild("a");
            var b = root.AddChild("b");
            var a1 = a.AddChild("a1");

            Assert.Same(a1, root.Find("a1"));
            Assert.Same(b, root.Find(data => data.StartsWith("b")));
            Assert.Null(root.Find("x"));
            // Depth counts edges from the root, so a1 under a under root is 2. The root's height
            // is its longest such path, also 2.
            Assert.Equal(2, a1.Depth);
            Assert.Equal(2, root.Height);
            Assert.Same(root, a1.Root);

            Assert.True(root.RemoveChild("b"));
            Assert.True(b.IsRoot);
            // RemoveChild looks only at direct children, so the grandchild a1 stays under a.
            Assert.False(root.RemoveChild(a1));
            Assert.Same(a, a1.Parent);

            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            root.PrintTree();
            Console.SetOut(console);
            var nl = Environment.NewLine;
            // Each level is indented by two spaces.
            Assert.Contains($"root{nl}  a{nl}    a1{nl}", output.ToString());
        }

        [Fact]
        public void CheckStatePropagatesUpAndDownThroughEnabledNodesOnly()
        {
            var group = new TreeNodeViewModel<string>("group");
            var a = group.AddChild("a");
            var b = group.AddChild("b");
            var off = group.AddChild("off");
            off.IsEnabled = false;

            group.IsChecked = true;
            // Checking the group checks its enabled children only, and the disabled off stays
            // false even when checked directly.
            Assert.Equal(new bool?[] { true, true, false }, new[] { a.IsChecked, b.IsChecked, off.IsChecked });
            off.IsChecked = true;
            Assert.False(off.IsChecked);

            a.IsChecked = false;
            Assert.Null(group.IsChecked);
            b.IsChecked = false;
            // The parent is partial while a and b differ, and false once both are unchecked.
            Assert.False(group.IsChecked);

            a.IsEnabled = false;
            Assert.True(group.IsEnabled);
            b.IsEnabled = false;
            // The group turns disabled only when its last enabled child is disabled.
            Assert.False(group.IsEnabled);
        }

        [Fact]
        public void PartialChildrenMakeTheirParentPartialAlsoInATreeBuiltFromNodes()
        {
            var root = new TreeNode<string>("root");
            foreach (var name in new[] { "a", "b" })
            {
                var child = root.AddChild(name);
                child.AddChild(name + "1");
                child.AddChild(name + "2");
            }
            var group = new TreeNodeViewModel<string>(root);
            var a = group.Children[0];
            var b = group.Children[1];
            Assert.False(a.IsParent);

            a.Children[0].IsChecked = true;
            Assert.Null(a.IsChecked);
            Assert.Null(group.IsChecked);
            b.Children[0].IsChecked = true;
            // With a1 and b1 checked, a and b are both partial, and two partial children keep the
            // group partial rather than checked.
            Assert.Null(group.IsChecked);
        }
    }
}
