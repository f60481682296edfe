/*
 * Assembles linked pairs of connection nodes. A VPConnectionBuilder holds a local and a remote
 * node builder, builds both and points each node's RemoteNode at the other. Each node builder
 * first creates a store strategy, then the node that receives it, and calls InitDefaultValues
 * before returning. The subclasses differ only in the node type and strategy they pair: undefined
 * builders use VPUndefinedConnectionStoreStrategy, the one-sided builder switches on its remote
 * flag, and the rest use VPConnectionStoreStrategy.
 */
using System;
using Pelnolia.S7System.S7Connections.Model.StoreStrategy;
using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPObjects.VPModuls;

namespace Pelnolia.S7System.S7Connections.Model.Builder
{
    public class VPConnectionBuilder
    {
        private VPConnectionNodeBuilder _localNodeBuilder;
        private VPConnectionNodeBuilder _remoteNodeBuilder;

        public IVPConnectionNode Build()
        {
            // Both builders are required, and a missing one fails here before either node is
            // built, so no half-linked node is produced.
            if (_localNodeBuilder == null || _remoteNodeBuilder == null)
            {
                throw new Exception("You must set both LocalNode and RemoteNode to be able to build a connnection.");
            }
            var localNode = _localNodeBuilder.Build();
            var remoteNode = _remoteNodeBuilder.Build();
            // Links are set in both directions so either node reaches its partner; the local node
            // is returned as the handle for the pair.
            localNode.RemoteNode = remoteNode;
            remoteNode.RemoteNode = localNode;
            return localNode;
        }

        /// <summary>
        /// Setters return this for chaining; calling one again replaces the earlier builder.
        /// </summary>
        public VPConnectionBuilder LocalNode(VPConnectionNodeBuilder nodeBuilder)
        {
            _localNodeBuilder = nodeBuilder;
            return this;
        }

        public VPConnectionBuilder RemoteNode(VPConnectionNodeBuilder nodeBuilder)
        {
            _remoteNodeBuilder = nodeBuilder;
            return this;
        }
    }

    public abstract class VPConnectionNodeBuilder
    {
        /// <summary>
        /// Stays null unless SetDevice is called, and is handed to the node constructor as it is.
        /// </summary>
        protected IVPDevice Device { get; set; }
        protected abstract IVPConnectionStoreStrategy CreateStoreStrategy();
        protected abstract IVPConnectionNode CreateConnectionNode(IVPConnectionStoreStrategy storeStrategy);

        /// <summary>
        /// The strategy is created first because the node constructor takes it.
        /// </summary>
        public virtual IVPConnectionNode Build()
        {
            return CreateConnectionNode(CreateStoreStrategy());
        }

        /// <summary>
        /// Returns the base type, so in a chain a subclass-only call such as IsRemote must come
        /// before SetDevice.
        /// </summary>
        public VPConnectionNodeBuilder SetDevice(IVPDevice device)
        {
            Device = device;
            return this;
        }
    }

    public class VPS7ConnectionNodeBuilder : VPConnectionNodeBuilder
    {
        protected override IVPConnectionStoreStrategy CreateStoreStrategy()
        {
            return new VPConnectionStoreStrategy();
        }

        protected override IVPConnectionNode CreateConnectionNode(IVPConnectionStoreStrategy storeStrategy)
        {
            var node = new Model.VPS7ConnectionNode(Device, storeStrategy);
            node.InitDefaultValues();
            return node;
        }
    }

    public class VPS7UndefinedConnectionNodeBuilder : VPConnectionNodeBuilder
    {
        protected override IVPConnectionStoreStrategy CreateStoreStrategy()
        {
            return new VPUndefinedConnectionStoreStrategy();
        }

        protected override IVPConnectionNode CreateConnectionNode(IVPConnectionStoreStrategy storeStrategy)
        {
            var node = new Model.VPS7UndefinedConnectionNode(Device, storeStrategy);
            node.InitDefaultValues();
            return node;
        }
    }

    public class VPS7OneSidedConnectionNodeBuilder : VPConnectionNodeBuilder
    {
        /// <summary>
        /// False by default, which gives a VPS7ConnectionNode with VPConnectionStoreStrategy; true
        /// gives a VPS7OneSidedRemoteConnectionNode with VPOneSidedRemoteConnectionStoreStrategy.
        /// </summary>
        private bool _isRemoteNode;

        public VPConnectionNodeBuilder IsRemote(bool isRemoteNode)
        {
            _isRemoteNode = isRemoteNode;
            return this;
        }

        protected override IVPConnectionStoreStrategy CreateStoreStrategy()
        {
            IVPConnectionStoreStrategy storeStrategy = _isRemoteNode ?
                (IVPConnectionStoreStrategy)new VPOneSidedRemoteConnectionStoreStrategy() : new VPConnectionStoreStrategy();
            return storeStrategy;
        }

        protected override IVPConnectionNode CreateConnectionNode(IVPConnectionStoreStrategy storeStrategy)
        {
            // The cast gives both branches one type, VPS7ConnectionNode, so the conditional
            // compiles and InitDefaultValues is called through that type.
            var node = _isRemoteNode ? new Model.VPS7OneSidedRemoteConnectionNode(Device, storeStrategy) as VPS7ConnectionNode
                : new VPS7ConnectionNode(Device, storeStrategy);
            node.InitDefaultValues();
            return node;
        }
    }

    public class VPIsoOnTcpConnectionNodeBuilder : VPConnectionNodeBuilder
    {
        protected override IVPConnectionStoreStrategy CreateStoreStrategy()
        {
            return new VPConnectionStoreStrategy();
        }

        protected override IVPConnectionNode CreateConnectionNode(IVPConnectionStoreStrategy storeStrategy)
        {
            var node = new Model.VPIsoOnTcpConnectionNode(Device, storeStrategy);
            node.InitDefaultValues();
            return node;
        }
    }

    public class VPIsoOnTcpUndefinedConnectionNodeBuilder : VPConnectionNodeBuilder
    {
        protected override IVPConnectionStoreStrategy CreateStoreStrategy()
        {
            return new VPUndefinedConnectionStoreStrategy();
        }

        protected override IVPConnectionNode CreateConnectionNode(IVPConnectionStoreStrategy storeStrategy)
        {
            var node = new Model.VPIsoOnTcpUndefinedConnectionNode(Device, storeStrategy);
            node.InitDefaultValues();
            return node;
        }
    }

    public class VPTcpConnectionNodeBuilder : VPConnectionNodeBuilder
    {
        protected override IVPConnectionStoreStrategy CreateStoreStrategy()
        {
            return new VPConnectionStoreStrategy();
        }

        protected override IVPConnectionNode CreateConnectionNode(IVPConnectionStoreStrategy storeStrategy)
        {
            var node = new Model.VPTcpConnectionNode(Device, storeStrategy);
            node.InitDefaultValues();
            return node;
        }
    }

    public class VPTcpUndefinedConnectionNodeBuilder : VPConnectionNodeBuilder
    {
        protected override IVPConnectionStoreStrategy CreateStoreStrategy()
        {
            return new VPUndefinedConnectionStoreStrategy();
        }

        protected override IVPConnectionNode CreateConnectionNode(IVPConnectionStoreStrategy storeStrategy)
        {
            var node = new Model.VPTcpUndefinedConnectionNode(Device, storeStrategy);
            node.InitDefaultValues();
            return node;
        }
    }
}
