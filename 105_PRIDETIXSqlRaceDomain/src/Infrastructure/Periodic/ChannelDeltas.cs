using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Periodic
{
    /// <summary>
    /// Keeps runs of periodic samples as a time-ordered linked list of SampleDelta nodes, joining
    /// neighbouring runs when they line up.
    /// </summary>
    internal class ChannelDeltas : IDisposable
    {
        #region Fields

        private bool disposed;

        private readonly object locker = new object();

        private LinkedList<SampleDelta> deltas = new LinkedList<SampleDelta>();
        /// <summary>
        /// lastProcessedNode is the node the last write touched and is where the next in-order
        /// sample is looked for; lastProcessedReadNode is where the next range read starts.
        /// </summary>
        private LinkedListNode<SampleDelta> lastProcessedNode = null;
        private LinkedListNode<SampleDelta> lastProcessedReadNode = null;

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Instantiates a new ChannelDeltas instance.
        /// </summary>
        /// <param name="channelId">The id of the channel associated with this instance.</param>
        /// <param name="interval">The interval for the channel associated with this instance.</param>
        public ChannelDeltas(uint channelId, long interval)
        {
            // Zero is refused because the interval is used as a divisor in the delta and
            // sample-count calculations.
            if (interval == 0)
                throw new ArgumentException("Channel interval cannot be zero for a (periodic) channel deltas instance.");
            ChannelId = channelId;
            Interval = interval;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the id of the channel the deltas refer to.
        /// </summary>
        public uint ChannelId { get; private set; }

        /// <summary>
        /// Gets the interval of the channel the deltas refer to.
        /// </summary>
        public long Interval { get; private set; }

        /// <summary>
        /// The number of deltas this channel delta instance contains.
        /// </summary>
        public int Count
        {
            get
            {
                // Read without the lock, so the value can be out of date while Add is running.
                return deltas.Count;
            }
        }

        /// <summary>
        /// The list of deltas this channel delta instance contains.
        /// </summary>
        public List<SampleDelta> Deltas
        {
            get
            {
                lock (locker)
                {
                    return deltas.ToList();
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Add a new delta to the channel.
        /// </summary>
        /// <param name="timestamp">The timestamp of the delta to be added.</param>
        /// <param name="sampleCount">The sample count of the delta to be added.</param>
        /// <param name="canMerge">A boolean indicating if the delta can be merged.</param>
        /// <returns>A true if the delta was added, a false otherwise</returns>
        public bool Add(long timestamp, int sampleCount, bool canMerge = true)
        {
            lock (locker)
            {
                // For first data item.
                if (deltas.First == null)
                {
                    AddNewNodeToFront(timestamp, sampleCount, canMerge);
                    return true;
                }

                // Common cases (ie. data is coming in and same as last delta in deltas list or
                // data is in two separate blocks coming in sequentially).
                if (lastProcessedNode.Value.CanMerge && IsNextSample(timestamp, lastProcessedNode))
                {
                    ExtendNode(lastProcessedNode, sampleCount);
                    MergeToEndOfList();
                    return true;
                }

                bool added;

                // The less common cases below require a potentially long search back through the delta list.
                LinkedListNode<SampleDelta> previousNode = FindPreviousNode(timestamp);
                if (previousNode == null)
                {
                    SampleDelta newDelta = CreateNewSampleDelta(timestamp, sampleCount, canMerge);
                    // No node starts earlier, so the data joins the first node where possible and
                    // otherwise becomes the new head.
                    if (DeltaExtensions.CanMerge(deltas.First.Value, newDelta))
                    {
                        added = MergeIntoExistingNode(deltas.First, timestamp, sampleCount);
                    }
                    else
                    {
                        AddNewNodeToFront(timestamp, sampleCount, canMerge);
                        added = true;
                    }
                }
                else
                {
                    // Create a new delta based on the timestamp and sample count which 
                    // provide its start and end.
                    SampleDelta newDelta = CreateNewSampleDelta(timestamp, sampleCount, canMerge);

                    // If the previous node cant merge, then we either need to add a new node on
                    // the end of it,or extend it if the timestamp falls within its range.
                    if (!previousNode.Value.CanMerge)
                    {
                        // End of the new run measured with the earlier node's interval; for
                        // example timestamp 1000, interval 10 and 5 samples end at 1040.
                        long lastTimestampOfNewDelta = timestamp + previousNode.Value.Interval * (sampleCount - 1);
                        LinkedListNode<SampleDelta> lastMergableNodeWithoutEdgingPastEnd = FindLastMergableNode(previousNode, lastTimestampOfNewDelta);

                        if (timestamp > lastMergableNodeWithoutEdgingPastEnd.Value.EndTimestamp)
                        {
                            AddNewNodeAfter(previousNode, timestamp, sampleCount, canMerge);
                            added = true;
                        }
                        else if (DeltaExtensions.CanMergeExactly(new SampleDelta(previousNode.Value.StartTimestamp, previousNode.Value.Delta, lastMergableNodeWithoutEdgingPastEnd.Value.EndTimestamp, previousNode.Value.Interval), newDelta))
                        {
                            added = false;
                        }
                        else
                        {
                            added = false;
                            Log.Error("Cannot extend delta as its non-mergeable.");
                        }
                    }
                    else
                    {
                        // Check we can merge. This is done to see if any of data falls within the
                        // start or end timestamp of the delta interval.
                        if (DeltaExtensions.CanMerge(previousNode.Value, newDelta))
                        {
                            added = MergeIntoExistingNode(previousNode, timestamp, sampleCount);
                        }
                        else
                        {
                            AddNewNodeAfter(previousNode, timestamp, sampleCount, canMerge);
                            added = true;
                        }
                    }
                }

                // If the first merge has succeeded, there is a chance further merges are possible as
                // the new data may have joined deltas together, so we must check again.
                MergeToEndOfList();
                return added;
            }
        }

        /// <summary>
        /// Checks whether there is mergeable deltas for the given timestamp.
        /// </summary>
        /// <param name="timestamp">The timestamp to check mergeable deltas for.</param>
        /// <returns>True if the delta at the given timestamp can be merged.</returns>
        public bool CanMerge(long timestamp)
        {
            lock (locker)
            {
            if (deltas.First == null)
                return true;

            // Also true when the node at the end of the list has merging turned off, because only
            // the timestamp is compared.
            if (IsNextSample(timestamp, lastProcessedNode))
                return true;

            LinkedListNode<SampleDelta> previousNode = FindPreviousNode(timestamp);
            if (previousNode != null)
            {
                long lastTimestampOfPreviousNode = previousNode.Value.EndTimestamp + previousNode.Value.Interval;
                // A timestamp between two expected samples of the previous run is off that run's
                // grid, so the run is frozen and false is returned.
                if (timestamp > previousNode.Value.EndTimestamp && timestamp < lastTimestampOfPreviousNode)
                {
                    if (previousNode.Value.CanMerge)
                        previousNode.Value = CreateNewNonMergeableSampleDelta(previousNode.Value);
                    return false;
                }

                if (timestamp > previousNode.Value.StartTimestamp)
                {
                    if (timestamp < previousNode.Value.EndTimestamp)
                    {
                        var deltaInPreviousNode =
                            GetDeltaFromInterval(timestamp);
                        if (previousNode.Value.Delta != deltaInPreviousNode)
                        {
                            // Samples from the run start up to and including the timestamp; with
                            // start 100, interval 10 and timestamp 125, this is 3, so the middle
                            // part starts at 130.
                            int firstNumberOfSamples = (int)((timestamp - previousNode.Value.StartTimestamp + previousNode.Value.Interval) / previousNode.Value.Interval);
                            long middleStartTimestamp = previousNode.Value.StartTimestamp + firstNumberOfSamples * previousNode.Value.Interval;
                            int middleNumberOfSamples = (int)((previousNode.Value.EndTimestamp - middleStartTimestamp + previousNode.Value.Interval) / previousNode.Value.Interval);

                            // Captured before the first AddNewNodeAfter call changes
                            // lastProcessedNode.
                            bool middleNodeHasMergeBit = lastProcessedNode.Value.CanMerge;

                            AddNewNodeAfter(previousNode,
                                previousNode.Value.StartTimestamp, firstNumberOfSamples, false);
                            // The second part goes after the node just added, which
                            // AddNewNodeAfter left in lastProcessedNode.
                            AddNewNodeAfter(lastProcessedNode,
                                middleStartTimestamp, middleNumberOfSamples, middleNodeHasMergeBit);
                            RemoveNode(previousNode);
                            return false;
                        }
                    }
                }
            }
            return true;
            }
        }

        #endregion

        #region Merging

        private void MergeToEndOfList()
        {
            // Stops at the first node that cannot merge; once a non-mergeable node has been taken
            // in, the combined node does not merge further.
            for (LinkedListNode<SampleDelta> node = lastProcessedNode.Next; node != null; node = node.Next)
            {
                if (!DeltaExtensions.CanMerge(lastProcessedNode.Value, node.Value))
                {
                    break;
                }
                MergeIntoNode(lastProcessedNode, node);
                if (!node.Value.CanMerge)
                    lastProcessedNode.Value = CreateNewNonMergeableSampleDelta(lastProcessedNode.Value);
            }
        }

        private void MergeIntoNode(LinkedListNode<SampleDelta> firstNode, LinkedListNode<SampleDelta> secondNode)
        {
            MergeIntoExistingNode(firstNode, secondNode.Value.StartTimestamp, secondNode.Value.SampleCount);
            RemoveNode(secondNode);
        }

        private void RemoveNode(LinkedListNode<SampleDelta> secondNode)
        {
            // Cursors that point at a removed node are cleared so no later walk starts from a
            // detached node.
            if (lastProcessedReadNode == secondNode)
            {
                lastProcessedReadNode = null;
            }

            if (lastProcessedNode == secondNode)
            {
                lastProcessedNode = null;
            }

            deltas.Remove(secondNode);
        }

        private bool MergeIntoExistingNode(LinkedListNode<SampleDelta> node, long timestamp, int sampleCount)
        {
            int previousSampleCount = node.Value.SampleCount;
            node.Value = node.Value.MergeIntoExistingDelta(timestamp, sampleCount);
            lastProcessedNode = node;
            // True only if the merge raised the sample count, so data already inside the node
            // counts as not added.
            return previousSampleCount != node.Value.SampleCount;
        }

        private void AddNewNodeAfter(LinkedListNode<SampleDelta> node, long timestamp, int sampleCount, bool canMerge)
        {
            lastProcessedNode = CreateNewNode(CreateNewSampleDelta(timestamp, sampleCount, canMerge));
            deltas.AddAfter(node, lastProcessedNode);
        }

        private void ExtendNode(LinkedListNode<SampleDelta> node, int sampleCount)
        {
            SampleDelta delta = node.Value;
            // SampleDelta is read, changed and written back, which would be needed if it is a
            // value type, since a change to the copy alone would be lost.
            delta.Extend(sampleCount);
            node.Value = delta;
        }

        private void AddNewNodeToFront(long timestamp, int sampleCount, bool canMerge)
        {
            lastProcessedNode = CreateNewNode(CreateNewSampleDelta(timestamp, sampleCount, canMerge));
            deltas.AddFirst(lastProcessedNode);
        }
        #endregion

        #region Reading

        /// <summary>
        /// Returns a list containing any channel deltas that lie within the supplied time range.
        /// </summary>
        /// <param name="startTimestamp">The start timestamp of the time range.</param>
        /// <param name="endTimestamp">The end timestamp of the time range.</param>
        /// <returns>A list containing any channel deltas that lie within the supplied time range.</returns>
        public List<SampleDelta> GetSampleDeltasForTimeRange(long startTimestamp, long endTimestamp)
        {
            lock (locker)
            {
                List<SampleDelta> sampleDeltas = new List<SampleDelta>();

                LinkedListNode<SampleDelta> nodeToProcess = NodeToStartProcessingFrom();

                if (nodeToProcess == null)
                    return sampleDeltas;

                // Walks backwards from the read cursor, or from the tail, then reverses to get
                // time order before walking forwards from the following node.
                sampleDeltas = AddNodesToList(currentNode => currentNode.Previous, sampleDeltas, nodeToProcess, startTimestamp, endTimestamp);

                sampleDeltas.Reverse();

                if (nodeToProcess.Next == null)
                {
                    return sampleDeltas;
                }

                return AddNodesToList(currentNode => currentNode.Next, sampleDeltas, nodeToProcess.Next, startTimestamp, endTimestamp);
            }
        }

        /// <summary>
        /// Locate the node that is the last element of the previous delta in delta list.
        /// This method receives a timestamp but searches based on the start timestamp of each delta.
        /// </summary>
        /// <param name="timestamp">The timestamp to find the previous node for.</param>
        private LinkedListNode<SampleDelta> FindPreviousNode(long timestamp)
        {
            LinkedListNode<SampleDelta> node = deltas.Last;
            while (node != null)
            {
                if (node.Value.StartTimestamp <= timestamp)
                {
                    return node;
                }
                node = node.Previous;
            }
            return null;
        }

        private LinkedListNode<SampleDelta> FindLastMergableNode(LinkedListNode<SampleDelta> currentNode, long endStop)
        {
            while (currentNode.Next != null)
            {
                if (!IsNextSample(currentNode.Next.Value.StartTimestamp, currentNode))
                {
                    break;
                }
                currentNode = currentNode.Next;
                // Stops before a following node that would run past the new data's end, so the
                // check uses only runs the new data could cover.
                if ((currentNode.Next != null) && (currentNode.Next.Value.EndTimestamp > endStop))
                {
                    break;
                }
            }
            return currentNode;
        }

        #endregion

        #region Private methods

        private List<SampleDelta> AddNodesToList(Func<LinkedListNode<SampleDelta>, LinkedListNode<SampleDelta>> nodeFinder, List<SampleDelta> sampleDeltas, LinkedListNode<SampleDelta> nodeToProcess, long startTimestamp, long endTimestamp)
        {
            bool deltaWithinRange = false;

            while (nodeToProcess != null)
            {
                // A node is included if it holds either range end or lies wholly inside the range;
                // after the first match the walk stops at the first node that fails.
                if (TimestampFallsInsideSampleDelta(nodeToProcess, startTimestamp)
                    || EndTimestampFallsInsideSampleDelta(nodeToProcess, endTimestamp)
                    || StartAndEndTimestampSurroundSampleDelta(nodeToProcess, startTimestamp, endTimestamp))
                {
                    sampleDeltas.Add(nodeToProcess.Value);
                    lastProcessedReadNode = nodeToProcess;
                    deltaWithinRange = true;
                }
                else if (deltaWithinRange)
                {
                    break;
                }

                if (CheckNodeToProcessIsNotNull(nodeToProcess))
                {
                    break;
                }

                nodeToProcess = nodeFinder.Invoke(nodeToProcess);
            }

            return sampleDeltas;
        }

        private bool CheckNodeToProcessIsNotNull(LinkedListNode<SampleDelta> nodeToProcess)
        {
            return nodeToProcess == null;
        }

        private LinkedListNode<SampleDelta> NodeToStartProcessingFrom()
        {
            if (lastProcessedReadNode == null)
            {
                return deltas.Last;
            }

            return lastProcessedReadNode;
        }

        private LinkedListNode<SampleDelta> CreateNewNode(SampleDelta sampleDelta)
        {
            return new LinkedListNode<SampleDelta>(sampleDelta);
        }

        private SampleDelta CreateNewSampleDelta(long timestamp, int numberOfSamples, bool canMerge)
        {
            return new SampleDelta(timestamp, GetDeltaFromInterval(timestamp), numberOfSamples, Interval,
                canMerge);
        }

        private SampleDelta CreateNewNonMergeableSampleDelta(SampleDelta sampleDelta)
        {
            return new SampleDelta(sampleDelta.StartTimestamp, sampleDelta.Delta,
                sampleDelta.SampleCount, sampleDelta.Interval, false);
        }

        private bool IsNextSample(long timestamp, LinkedListNode<SampleDelta> processedNode)
        {
            return (processedNode != null) && (timestamp == processedNode.Value.EndTimestamp + Interval);
        }

        private long GetDeltaFromInterval(long timestamp)
        {
            // Phase of the timestamp on the interval grid; with interval 10, 1003 and 1013 both
            // give 3 and so sit on the same grid.
            return timestamp % Interval;
        }

        private bool StartAndEndTimestampSurroundSampleDelta(LinkedListNode<SampleDelta> node, long startTimestamp, long endTimestamp)
        {
            return (startTimestamp < node.Value.StartTimestamp) && (endTimestamp > node.Value.EndTimestamp);
        }

        private bool EndTimestampFallsInsideSampleDelta(LinkedListNode<SampleDelta> node, long endTimestamp)
        {
            return (endTimestamp >= node.Value.StartTimestamp) && (endTimestamp <= node.Value.EndTimestamp);
        }

        private bool TimestampFallsInsideSampleDelta(LinkedListNode<SampleDelta> node, long startTimestamp)
        {
            return (startTimestamp >= node.Value.StartTimestamp) && (startTimestamp <= node.Value.EndTimestamp);
        }

        #endregion

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposed)
                return;

            disposed = true;

            // Free any managed objects here.
            if (disposing && deltas != null)
            {
                deltas.Clear();
                lastProcessedNode = null;
                lastProcessedReadNode = null;
            }
        }
    }
}
