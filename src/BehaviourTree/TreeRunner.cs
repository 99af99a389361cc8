/*
 * Drives a behaviour tree for one entity. A node that returns NodeStatus.B leaves its
 * ExecutionFrame on the stack. The next RunTree evaluates the top frame with B; any other result
 * pops that frame and is passed to the frame below, so a paused composite resumes where it
 * stopped. When the stack is empty, the root gets a new frame. The runner also holds flags, floats
 * and strings that nodes share.
 */
using Events;
using ni.game.logic;
using ni.utils.debug;
using ni.utils.str;
using System;
using System.Collections.Generic;
using UnityEngine.Assertions;
using LevelLayers;
namespace BehaviourTree
{
    public class TreeRunner
    {
        private readonly EditablePart owner;

        private readonly Blackboard blackboard;

        private readonly HashSet<Str> flags = new HashSet<Str>();

        private readonly Dictionary<Str, float> floats = new Dictionary<Str, float>();

        private readonly Dictionary<Str, string> strings = new Dictionary<Str, string>();

        private readonly Stack<ExecutionFrame> frames = new Stack<ExecutionFrame>();

        /// <summary>
        /// Static, so it is shared by every runner; PopFrame returns frames here and PushFrame
        /// reuses them.
        /// </summary>
        private static readonly Stack<ExecutionFrame> framePool = new Stack<ExecutionFrame>();

        /// <summary>
        /// Cleared by SetRootNode, so a root swap made during evaluation stops RunTree's loop and
        /// keeps the root frame from being popped.
        /// </summary>
        private bool running = true;

        /// <summary>
        /// Set by SetRootNode and Reset; the next RunTree clears the frame stack first.
        /// </summary>
        private bool resetPending;

        private Node rootNode;

        private SignalHandler signalHandler;

        /// <summary>
        /// What nodes get from GetCurrentFrame: the top of frames, or null when the stack is empty.
        /// </summary>
        private ExecutionFrame currentFrame;

        public TreeRunner(EditablePart owner, Blackboard blackboard)
        {
            this.owner = owner;
            this.blackboard = blackboard;
        }

        public void SetSignalHandler(SignalHandler handler)
        {
            this.signalHandler = handler;
        }

        public void Signal(string signal)
        {
            if (this.signalHandler != null)
            {
                this.signalHandler(signal);
            }
        }

        public Node GetRootNode()
        {
            return this.rootNode;
        }

        public void SetRootNode(Node rootTask)
        {
            Guard.NullArgument(rootTask, "rootTask");
            this.resetPending = true;
            this.rootNode = rootTask;
            this.running = false;
        }

        public void PushFrame(Node task)
        {
            ExecutionFrame task_data;

            // A pooled frame is reset before reuse, so no counter, endTime or child from its last
            // owner leaks into the new node.
            if (TreeRunner.framePool.Count == 0)
            {
                task_data = new ExecutionFrame();
            }
            else
            {
                task_data = TreeRunner.framePool.Pop();
                task_data.Reset();
            }

            task_data.CurrentNode = task;

            this.frames.Push(task_data);
            currentFrame = task_data;
        }

        public ExecutionFrame PopFrame(Node task)
        {
            ExecutionFrame task_data = this.frames.Pop();
            TreeRunner.framePool.Push(task_data);

            if (frames.Count > 0)
            {
                currentFrame = frames.Peek();
            }
            else
            {
                currentFrame = null;
            }
            
            return task_data;
        }

        public ExecutionFrame GetCurrentFrame()
        {
            return currentFrame;
        }

        /// <summary>
        /// If a node swapped the root during this run, the leftover frames are dropped so the next
        /// tick starts at the new root.
        /// </summary>
        public NodeStatus Tick()
        {
            this.running = true;
            Node root = this.rootNode;
            NodeStatus result = this.RunTree();
            if (root != this.rootNode)
            {
                this.frames.Clear();
            }

            return result;
        }

        public NodeStatus RunTree()
        {
            if (this.resetPending)
            {
                this.frames.Clear();
                this.resetPending = false;
            }

            NodeStatus status = NodeStatus.B;
            // If this call resumed paused frames, it ends once the stack drains instead of also
            // starting the root in the same call.
            bool hadFrames = this.frames.Count > 0;

            while (this.frames.Count > 0 && this.running)
            {
                currentFrame = this.frames.Peek();

                status = currentFrame.CurrentNode.Evaluate(this.owner, this, status);
                if (status == NodeStatus.B)
                {
                    return NodeStatus.B;
                }
                this.frames.Pop();

                if (frames.Count > 0)
                {
                    currentFrame = frames.Peek();
                }
                else
                {
                    currentFrame = null;
                }
            }

            if (hadFrames)
            {
                return NodeStatus.B;
            }
            this.PushFrame(this.rootNode);

            NodeStatus rootStatus = this.rootNode.Evaluate(this.owner, this, NodeStatus.B);
            // The root frame stays when the root returns B, so it can be resumed. It also stays
            // when running was cleared, and Tick or resetPending then clears it.
            if (rootStatus != NodeStatus.B && this.running)
            {
                this.PopFrame(this.rootNode);
            }
            return rootStatus;
        }

        public EntityBase GetOwner()
        {
            return this.owner;
        }

        public Blackboard GetBlackboard()
        {
            return this.blackboard;
        }

        /// <summary>
        /// Frame clearing waits for the next RunTree, but the flags, floats and strings are emptied
        /// at once; rootNode is kept.
        /// </summary>
        public virtual void Reset()
        {
            this.resetPending = true;
            this.flags.Clear();
            this.floats.Clear();
            this.strings.Clear();
        }

        public void SetFlag(Str key, bool value)
        {
            if (value)
            {
                this.flags.Add(key);
                return;
            }
            this.flags.Remove(key);
        }

        public bool HasFlag(Str key)
        {
            return this.flags.Contains(key);
        }

        public void SetFloat(Str key, float value)
        {
            this.floats[key] = value;
        }

        public float GetFloat(Str key)
        {
            float result;
            this.floats.TryGetValue(key, out result);
            return result;
        }

        public void SetString(Str key, string value)
        {
            this.strings[key] = value;
        }

        /// <summary>
        /// An unknown key gives null, which makes SetAnimationSequence fall back to the default
        /// sequence.
        /// </summary>
        public string GetString(Str key)
        {
            string result;
            this.strings.TryGetValue(key, out result);
            return result;
        }

        /// <summary>
        /// Per-node state on the stack. counter and endTime serve counters, repeaters and delays;
        /// children and activeChild serve composites; CurrentNode is the node RunTree evaluates
        /// again.
        /// </summary>
        public class ExecutionFrame
        {
            public List<Node> children;

            public int counter;

            public float endTime;

            public Node activeChild;

            public Node CurrentNode;

            public void Reset()
            {
                this.children = null;
                this.counter = 0;
                this.endTime = 0;
                this.activeChild = null;
                this.CurrentNode = null;
            }
        }

        public delegate void SignalHandler(string signal);
    }
}
