using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EcCore;

namespace EcViewModel
{
	/// <summary>
	/// A class implementing a node in a tree of slaves
	/// </summary>
	public class SlaveTreeNode : IDisposable
	{
		/// <summary>
		/// The list of child nodes
		/// </summary>
		readonly List<SlaveTreeNode> _children;

		/// <summary>
		/// The children of this tree node
		/// </summary>
		public ReadOnlyCollection<SlaveTreeNode> Children
		{
			get { return _children.AsReadOnly(); }
		}

		/// <summary>
		/// The parent of this tree node
		/// </summary>
		public SlaveTreeNode Parent
		{
			get;
			private set;
		}

		/// <summary>
		/// The slave of this tree node
		/// </summary>
		public EcSlave Slave
		{
			get;
			private set;
		}

		/// <summary>
		/// Creates a classic view tree model
		/// </summary>
		/// <param name="device">The device to show</param>
		/// <returns>The root tree node</returns>
		public static SlaveTreeNode CreateClassicView(EcDevice device)
		{
			// The root node holds the device's root slave; every other slave becomes a descendant
			// of it.
			var root = new SlaveTreeNode { Slave = device.ProcessImage.GetSlave(device.RootSlave) };

			// Disabled and unconnected slaves come after the wired tree so they are listed last.
			// With flat false they can still nest under a preceding Ethernet or FastHotConnect
			// entry.
			root.AddSlavesTreeView(device.ProcessImage.GetSlavesInBusOrder());
			root.AddSlaves(GetDisabledSlaves(device), false);
			root.AddSlaves(device.UnconnectedSlaves, false);

			return root;
		}

		/// <summary>
		/// Creates a flat view tree model
		/// </summary>
		/// <param name="device">The device to show</param>
		/// <returns>The root tree node</returns>
		public static SlaveTreeNode CreateFlatView(EcDevice device)
		{
			var root = new SlaveTreeNode { Slave = device.ProcessImage.GetSlave(device.RootSlave) };

			// Unconnected slaves pass false here too, so they can still nest.
			root.AddSlaves(device.ProcessImage.GetSlavesInBusOrder(), true);
			root.AddSlaves(GetDisabledSlaves(device), true);
			root.AddSlaves(device.UnconnectedSlaves, false);

			return root;
		}

		/// <summary>
		/// Gets the disabled slaves of a device
		/// </summary>
		/// <param name="device">The device</param>
		/// <returns>A list of the disabled slaves</returns>
		private static IEnumerable<EcSlave> GetDisabledSlaves(EcDevice device)
		{
			// ToArray takes a snapshot, so the tree is built from the set as it is at this call.
			return device.DisabledSlaves2.ToArray();
		}

		/// <summary>
		/// Add the slaves to the tree
		/// </summary>
		/// <param name="slaves">The slaves to add</param>
		/// <param name="flat">Key whether to use classic view (false) or flat view (true)</param>
		private void AddSlaves(IEnumerable<EcSlave> slaves, bool flat)
		{
			// This holds the last top-level node with an Ethernet or FastHotConnect input port. It
			// starts as null in each call, so the first slave always goes to the top level.
			var ethSlave = default(SlaveTreeNode);

			foreach (var slave in slaves)
			{
				var node = new SlaveTreeNode(this, slave);

				if (slave.IsInputPortTypeEthernet() || slave.IsInputPortTypeFastHotConnect() || flat || ethSlave == null)
				{
					_children.Add(node);

					if (slave.IsInputPortTypeEthernet())
					{
						ethSlave = node;
					}
					else if (slave.IsInputPortTypeFastHotConnect())
					{
						ethSlave = node;
					}
					else
					{
						// A top-level slave of another port type clears the grouping.
						ethSlave = null;
					}
				}
				else
				{
					// Connect to its parent if EtherCAT slave
					var ethParent = ethSlave;
					// The top-level node holding the bus parent, searched only two levels deep,
					// takes priority over ethSlave.
					var parent = EcProcessImage.GetParentSlave(slave);

					if (parent != null)
					{
						foreach (var child in _children)
						{
							if (child.Slave.Address == parent.Address ||
								child.Children.Any(s => s.Slave.Address == parent.Address))
							{
								ethParent = child;
								break;
							}
						}
					}

					ethParent._children.Add(node);
				}
			}
		}

		/// <summary>
		/// Finds the parent of an EtherCAT-slave if it exists
		/// </summary>
		/// <param name="slave">The slave question</param>
		/// <returns>The parent slave. Note that null may be returned because this function will look up until root or a EtherCAT slave is found.</returns>
		private EcSlave FindParentOfTreeView(EcSlave slave)
		{
			// Each step compares a slave with its own parent and then moves one level up. Reaching
			// the root slave or a missing parent gives null.
			for (var parent = EcProcessImage.GetParentSlave(slave); parent != null && !parent.IsRootSlave;
				parent = EcProcessImage.GetParentSlave(slave))
			{
				var isSlaveEthCAT = slave.IsInputPortTypeEthernet() || slave.IsInputPortTypeFastHotConnect();
				var isParentEthCAT = parent.IsInputPortTypeEthernet() || parent.IsInputPortTypeFastHotConnect();

				// Stop looking up if the slave is an EtherCAT slave and the next one isn't like in normal tree
				if (isSlaveEthCAT != isParentEthCAT)
				{
					return parent;
				}

				slave = EcProcessImage.GetParentSlave(slave);
			}

			return null;
		}

		/// <summary>
		/// Add the slaves to the tree
		/// </summary>
		/// <param name="slaves">The slaves to add</param>
		private void AddSlavesTreeView(IEnumerable<EcSlave> slaves)
		{
			// All nodes are created first, so a parent that comes later in bus order can still be
			// found.
			var list = new List<SlaveTreeNode>();

			foreach (var slave in slaves)
			{
				var node = new SlaveTreeNode(null, slave);

				list.Add(node);
			}

			foreach (var node in list)
			{
				var parent = this;
				var parentSlave = FindParentOfTreeView(node.Slave);

				if (parentSlave != null)
				{
					parent = list.FirstOrDefault(n => n.Slave == parentSlave);

					// Slaves whose parent has no node in this list are left out of the tree.
					if (parent == null)
					{
						continue;
					}
				}

				node.Parent = parent;
				parent._children.Add(node);
			}
		}

		/// <summary>
		/// Default constructor
		/// </summary>
		private SlaveTreeNode()
		{
			_children = new List<SlaveTreeNode>();
		}

		/// <summary>
		/// Constructor from parent and slave
		/// </summary>
		/// <param name="parent">The parent of this node</param>
		/// <param name="slave">The slave of this node</param>
		private SlaveTreeNode(SlaveTreeNode parent, EcSlave slave)
		{
			Parent = parent;
			Slave = slave;

			_children = new List<SlaveTreeNode>();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposing)
			{
				return;
			}

			// This disposes the whole subtree recursively.
			foreach (var child in _children)
			{
				if (child != null)
					child.Dispose();
			}

			_children.Clear();

			Slave = null;
			Parent = null;
		}

		public string ToString()
		{
			return $"{Slave} (Children = {_children.Count})";
		}
	}
}
