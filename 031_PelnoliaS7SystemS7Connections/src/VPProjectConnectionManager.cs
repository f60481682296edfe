/*
 * Gives a project-wide view over the connection managers of all devices that have one, and adds,
 * removes and links connection nodes. Add and Remove act on both ends of a connection and then
 * flag the project as changed. After loading, ResolveRemoteNodes links each node to its partner by
 * serialization GUID; a node without a partner is reported and deleted. GetConnectedDeviceIndices
 * turns device connections into a graph, takes its connected components and groups them into
 * columns whose index ranges do not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.S7System.S7Connections.Languages;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects.VPConnections;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.S7System.S7Connections
{
    public class VPProjectConnectionManager : IVPProjectConnectionManager
    {
        private readonly IVPProject _project;

        /// <summary>
        /// Each access builds a new list from the current devices, so the result is a snapshot.
        /// </summary>
        public IReadOnlyList<IVPConnectionNode> Connections => AllDeviceConnectionManagers.SelectMany(cm => cm.Connections).ToList();
        public IReadOnlyList<IVPConnectionNode> AllConnections => AllDeviceConnectionManagers.SelectMany(cm => cm.AllConnections).ToList();
        public IReadOnlyList<IVPConnectionNode> VisualisableConnections => AllDeviceConnectionManagers.SelectMany(cm => cm.VisualisableConnections).ToList();

        private IEnumerable<IVPConnectionManager> AllDeviceConnectionManagers => _project.Devices.Select(d => d.ConnectionManager).Where(cm => cm != null);

        public VPProjectConnectionManager(IVPProject project)
        {
            _project = project;
        }

        /// <summary>
        /// RemoteNode must be set here, since it is stored without a null check; RemoveConnection
        /// instead tolerates a missing partner.
        /// </summary>
        public void AddConnection(IVPConnectionNode connectionNode)
        {
            connectionNode.Store();
            connectionNode.RemoteNode.Store();

            OnProjectChanged();
        }

        public void RemoveConnection(IVPConnectionNode connectionNode)
        {
            connectionNode.Remove();
            connectionNode.RemoteNode?.Remove();

            OnProjectChanged();
        }

        public void ResolveRemoteNodes()
        {
            // AllConnections is copied into a list once for the loop, so removals inside it do not
            // disturb the enumeration. The lookup below re-reads AllConnections on each pass and
            // takes the first node with a matching GUID.
            foreach (IVPConnectionNode toBeResolvedNode in AllConnections)
            {
                if (toBeResolvedNode.RemoteNode == null)
                {
                    IVPConnectionNode remoteNode = AllConnections.FirstOrDefault(conn => conn.SerializationGuid == toBeResolvedNode.RemoteNodeSerializationGuid);
                    if (remoteNode != null)
                    {
                        toBeResolvedNode.RemoteNode = remoteNode;
                    }
                    else
                    {
                        // The same two texts go both to the log as a warning and to the user
                        // dialog, and then the orphan node is removed.
                        VPLoggingFunctions.Write(this, string.Format(VPConnectionsLanguageManager.Instance.GetText(64250001, "@A problem occured while opening the SPEED7 Studio project '{0}'"), _project.Name) + Environment.NewLine + string.Format(VPConnectionsLanguageManager.Instance.GetText(64250002, "@The connection '{0}' has no corresponding connection partner. In order to open the project without error's, the connection will be deleted. Please check all connections belonging to device '{1}'."), toBeResolvedNode.Name, toBeResolvedNode.Device.Name), VPLogCategory.Warning);
                        VPDialogProviderFactory.ShowUserRequestDialog(string.Format(VPConnectionsLanguageManager.Instance.GetText(64250001, "@A problem occured while opening the SPEED7 Studio project '{0}'"), _project.Name), string.Format(VPConnectionsLanguageManager.Instance.GetText(64250002, "@The connection '{0}' has no corresponding connection partner. In order to open the project without error's, the connection will be deleted. Please check all connections belonging to device '{1}'."), toBeResolvedNode.Name, toBeResolvedNode.Device.Name), null, null, EVPMessageButtons.OK, "/Pelnolia.Icons;component/Basic/Error_128.png");
                        RemoveConnection(toBeResolvedNode);
                    }
                }
            }
        }

        /// <summary>
        /// The outer sequence holds columns, each column holds components, and each component holds
        /// indices into devices. Components of a single device are dropped. Example: with 0–1 and
        /// 3–4 connected and 2 alone, the components are [0,1] and [3,4]. Since 1 &lt; 3 they do
        /// not overlap, so there is one column.
        /// </summary>
        public IEnumerable<IEnumerable<IEnumerable<int>>> GetConnectedDeviceIndices(IEnumerable<IVPDevice> devices)
        {
            return SplitIntoNonOverlappingColumns(
                FindConnectedComponents(
                    CreateConnectionAdjacencyList(devices.ToList()).ToList()
                ).Where(cc => cc.Count() > 1).ToList()
            ).ToList();
        }

        /// <summary>
        /// Indices are positions in the given list. A device without a manager gets no tuple but
        /// still advances the index. Each visualisable connection maps to the first device owning a
        /// visualisable connection whose GUID equals its remote GUID, and unmatched connections
        /// (-1) are filtered out.
        /// </summary>
        private static IEnumerable<Tuple<int, IEnumerable<int>>> CreateConnectionAdjacencyList(IList<IVPDevice> devices)
        {
            int deviceIdx = 0;
            foreach (IVPDevice device in devices)
            {
                if (device.ConnectionManager != null)
                {
                    if (device.ConnectionManager.VisualisableConnections.Any())
                    {
                        IEnumerable<int> reachableDevicesIndices =
                            device.ConnectionManager.VisualisableConnections.Select(conn =>
                                devices.IndexOf(devices.FirstOrDefault(d => d.ConnectionManager != null && d.ConnectionManager.VisualisableConnections.Any(remoteConn => remoteConn.SerializationGuid == conn.RemoteNodeSerializationGuid)))).Where(idx => idx >= 0);

                        yield return Tuple.Create(deviceIdx, reachableDevicesIndices);
                    }
                    else
                    {
                        yield return Tuple.Create(deviceIdx, Enumerable.Empty<int>());
                    }
                }
                deviceIdx += 1;
            }
        }

        /// <summary>
        ///     Finds the connected components of an undirected graph.
        ///         Enumerable of tuples( vertex, enumerable of reachable vertices)
        /// </summary>
        /// <param name="connectionGraph">undirected graph, from which the connected components are returned.</param>
        /// <returns>connected components, a enumerable containig an enumerable of vertices representing each connectecd component.</returns>
        private static IEnumerable<IEnumerable<int>> FindConnectedComponents(IEnumerable<Tuple<int, IEnumerable<int>>> connectionGraph)
        {
            // Materialised because the graph is searched again for every dequeued vertex.
            IList<Tuple<int, IEnumerable<int>>> graph = connectionGraph as IList<Tuple<int, IEnumerable<int>>> ?? connectionGraph.ToList();
            HashSet<int> visitedVertices = new HashSet<int>();

            foreach (Tuple<int, IEnumerable<int>> vertex in graph)
            {
                if (!visitedVertices.Contains(vertex.Item1))
                {
                    Queue<int> queue = new Queue<int>();
                    queue.Enqueue(vertex.Item1);
                    visitedVertices.Add(vertex.Item1);

                    // The component is in breadth-first order from its first vertex, not sorted;
                    // the overlap check later uses its Max and Min.
                    List<int> connectedComponent = new List<int> { vertex.Item1 };
                    while (queue.Count != 0)
                    {
                        int currentVal = queue.Dequeue();
                        // Every reachable index belongs to a device with a manager, and that
                        // device has its own tuple, so First finds one. Only the vertex's own list
                        // is followed.
                        IEnumerable<int> currentValReachableVertices = graph.First(t => t.Item1 == currentVal).Item2;

                        foreach (int unvisitedVertex in currentValReachableVertices.Except(visitedVertices))
                        {
                            queue.Enqueue(unvisitedVertex);
                            visitedVertices.Add(unvisitedVertex);
                            connectedComponent.Add(unvisitedVertex);
                        }
                    }

                    yield return connectedComponent;
                }
            }
        }

        /// <summary>
        /// Components that overlap an earlier one are moved to later columns by recursion. Example:
        /// [0,2] and [1,3] overlap because 2 &gt; 1, so the result is the column [[0,2]] followed
        /// by [[1,3]].
        /// </summary>
        private static IEnumerable<IEnumerable<IEnumerable<int>>> SplitIntoNonOverlappingColumns(IEnumerable<IEnumerable<int>> connectedComponents)
        {
            IList<IEnumerable<int>> ccs = connectedComponents as IList<IEnumerable<int>> ?? connectedComponents.ToList();

            // A component can be yielded once for each earlier component it overlaps, so
            // duplicates are removed by comparing their joined text.
            List<IEnumerable<int>> overlappingCcs = GetOverlappingConnectedComponents(ccs).GroupBy(c => string.Join(",", c)).Select(g => g.First()).ToList();

            if (overlappingCcs.Any())
            {
                yield return ccs.Where(e => overlappingCcs.FirstOrDefault(c => c.SequenceEqual(e)) == null);

                foreach (IEnumerable<IEnumerable<int>> partitions in SplitIntoNonOverlappingColumns(overlappingCcs).ToList())
                {
                    yield return partitions;
                }
            }
            else
            {
                yield return ccs;
            }
        }

        private static IEnumerable<IEnumerable<int>> GetOverlappingConnectedComponents(IEnumerable<IEnumerable<int>> connectedComponents)
        {
            IList<IEnumerable<int>> ccs = connectedComponents as IList<IEnumerable<int>> ?? connectedComponents.ToList();
            int count = ccs.Count();
            for (int i = 0; i < count; i++)
            {
                for (int j = i + 1; j < count; j++)
                {
                    List<int> cc1 = ccs[i].ToList();
                    List<int> cc2 = ccs[j].ToList();

                    // The later component j is flagged when the earlier component i reaches past
                    // j's smallest index.
                    if (cc1.Max() > cc2.Min())
                    {
                        yield return cc2;
                    }
                }
            }
        }

        /// <summary>
        /// If the project is not a VPObject, no change notification is raised.
        /// </summary>
        private void OnProjectChanged()
        {
            (_project as Pelnolia.VPSystem.VPObjects.VPObject)?.OnObjectChanged(EVPStatusChangeType.Changed);
        }
    }
}
