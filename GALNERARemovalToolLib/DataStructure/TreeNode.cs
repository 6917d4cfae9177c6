using System;
using System.Collections.Generic;
using System.Linq;

namespace GALNERARemovalToolLib.DataStructure
{
    /// <summary>
    /// Generic tree in which each node knows its parent, so depth and root can be found by walking
    /// upward.
    /// </summary>
    public class TreeNode<T>
    {
        public T Data { get; set; }
        public TreeNode<T> Parent { get; private set; }
        public List<TreeNode<T>> Children { get; private set; }

        // ctor
        public TreeNode(T data)
        {
            Data = data;
            Children = new List<TreeNode<T>>();
            Parent = null;
        }

        /// <summary>
        /// Add a child node.
        /// </summary>
        /// <param name="child"></param>
        public void AddChild(TreeNode<T> child)
        {
            // A null child is ignored. A node that already has a parent is not detached from it
            // first, so it can be listed under two parents while Parent points only to the newest
            // one.
            if (child != null)
            {
                child.Parent = this;
                Children.Add(child);
            }
        }

        /// <summary>
        /// Create and Add a child node using a data object.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public TreeNode<T> AddChild(T data)
        {
            var node = new TreeNode<T>(data);
            AddChild(node);
            return node;
        }

        /// <summary>
        /// Remove a child node
        /// </summary>
        /// <param name="child"></param>
        /// <returns></returns>
        public bool RemoveChild(TreeNode<T> child)
        {
            // Parent is cleared only when the node was really in this list, so removing a stranger
            // leaves it as it was.
            if (child != null && Children.Remove(child))
            {
                child.Parent = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Remove a child node based on data.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool RemoveChild(T data)
        {
            // The first child with equal data is removed; further duplicates stay.
            var child = Children.FirstOrDefault(c => EqualityComparer<T>.Default.Equals(c.Data, data));
            return RemoveChild(child);
        }

        /// <summary>
        /// if this node is a root
        /// </summary>
        public bool IsRoot => Parent == null;

        /// <summary>
        /// if this nods is a leaf
        /// </summary>
        public bool IsLeaf => Children.Count == 0;

        /// <summary>
        /// depth of a node
        /// </summary>
        public int Depth
        {
            // Counts edges up to the root: the root is 0 and its child is 1.
            get
            {
                int depth = 0;
                var parent = Parent;
                while (parent != null)
                {
                    depth++;
                    parent = parent.Parent;
                }
                return depth;
            }
        }

        /// <summary>
        /// height of a node
        /// </summary>
        public int Height
        {
            // Recursive over the whole subtree; a leaf is 0 and a parent of leaves is 1.
            get
            {
                if (IsLeaf)
                    return 0;

                return Children.Max(child => child.Height) + 1;
            }
        }

        /// <summary>
        /// root node
        /// </summary>
        public TreeNode<T> Root
        {
            get
            {
                TreeNode<T> root = this;
                while (root.Parent != null)
                {
                    root = root.Parent;
                }
                return root;
            }
        }

        /// <summary>
        /// Find a node depending on the data of the node.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public TreeNode<T> Find(T data)
        {
            // Depth-first search that checks this node before its children, so the match nearest
            // the top in the first branch wins.
            if (EqualityComparer<T>.Default.Equals(Data, data))
                return this;

            foreach (var child in Children)
            {
                var found = child.Find(data);
                if (found != null)
                    return found;
            }

            return null;
        }

        /// <summary>
        /// Find nodes which data meet a condition.
        /// </summary>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public TreeNode<T> Find(Func<T, bool> predicate)
        {
            if (predicate(Data))
                return this;

            foreach (var child in Children)
            {
                var found = child.Find(predicate);
                if (found != null)
                    return found;
            }

            return null;
        }

        public override string ToString()
        {
            return Data?.ToString() ?? "null";
        }

        /// <summary>
        /// print the tree.
        /// </summary>
        /// <param name="indent"></param>
        public void PrintTree(int indent = 0)
        {
            // Two spaces per level: a node at indent 2 is printed after four spaces.
            Console.WriteLine(new string(' ', indent * 2) + ToString());
            foreach (var child in Children)
            {
                child.PrintTree(indent + 1);
            }
        }
    }
}
