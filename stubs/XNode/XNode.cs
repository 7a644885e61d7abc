// Plain stand-in for the node graph library (namespace XNode), written for this project: only the members the game calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace XNode
{
    public abstract class Node : ScriptableObject
    {
        public enum ShowBackingValue { Never, Unconnected }
        public enum ConnectionType { Multiple, Override }

        [AttributeUsage(AttributeTargets.Field)]
        public abstract class PortAttribute : Attribute
        {
            public ShowBackingValue backingValue;
            public ConnectionType connectionType;

            protected PortAttribute(ShowBackingValue backingValue, ConnectionType connectionType)
            {
                this.backingValue = backingValue;
                this.connectionType = connectionType;
            }
        }

        public class InputAttribute : PortAttribute
        {
            public InputAttribute(ShowBackingValue backingValue = ShowBackingValue.Unconnected, ConnectionType connectionType = ConnectionType.Multiple)
                : base(backingValue, connectionType) { }
        }

        public class OutputAttribute : PortAttribute
        {
            public OutputAttribute(ShowBackingValue backingValue = ShowBackingValue.Unconnected, ConnectionType connectionType = ConnectionType.Multiple)
                : base(backingValue, connectionType) { }
        }

        public class CreateNodeMenuAttribute : Attribute
        {
            public CreateNodeMenuAttribute(string menuName) { }
        }

        public class NodeTintAttribute : Attribute
        {
            public NodeTintAttribute(string hex) { }
        }

        public class NodeWidthAttribute : Attribute
        {
            public NodeWidthAttribute(int width) { }
        }

        private readonly Dictionary<string, NodePort> _ports = new Dictionary<string, NodePort>();

        internal void Setup()
        {
            for (var t = GetType(); t != typeof(Node); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var port = f.GetCustomAttribute<PortAttribute>();
                    if (port != null) _ports[f.Name] = new NodePort(this, port is InputAttribute, port.connectionType);
                }
            }
            Init();
        }

        protected virtual void Init() { }

        /// <summary>
        /// Returns null silently, where xNode's base method also logs a warning that no override
        /// exists.
        /// </summary>
        public virtual object GetValue(NodePort port)
        {
            return null;
        }

        public NodePort GetInputPort(string fieldName)
        {
            return _ports.TryGetValue(fieldName, out var p) && p.IsInput ? p : null;
        }

        public NodePort GetOutputPort(string fieldName)
        {
            return _ports.TryGetValue(fieldName, out var p) && !p.IsInput ? p : null;
        }
    }

    public class NodePort
    {
        private readonly Node.ConnectionType _type;
        private readonly List<NodePort> _links = new List<NodePort>();

        internal NodePort(Node node, bool isInput, Node.ConnectionType type)
        {
            this.node = node;
            IsInput = isInput;
            _type = type;
        }

        public Node node { get; }
        public bool IsInput { get; }
        public bool IsConnected => _links.Count > 0;
        public NodePort Connection => IsConnected ? _links[0] : null;

        /// <summary>
        /// Links two ports whatever their directions, where xNode refuses to connect two inputs or
        /// two outputs.
        /// </summary>
        public void Connect(NodePort other)
        {
            if (other == null || other == this || _links.Contains(other)) return;
            Drop();
            other.Drop();
            _links.Add(other);
            other._links.Add(this);
        }

        private void Drop()
        {
            if (_type != Node.ConnectionType.Override) return;
            foreach (var p in _links) p._links.Remove(this);
            _links.Clear();
        }
    }

    public abstract class NodeGraph : ScriptableObject
    {
        public List<Node> nodes = new List<Node>();

        public T AddNode<T>() where T : Node
        {
            var n = (T)CreateInstance(typeof(T));
            n.name = typeof(T).Name;
            n.Setup();
            nodes.Add(n);
            return n;
        }
    }

    public class SceneGraph<T> : MonoBehaviour where T : NodeGraph
    {
        public T graph;
    }
}
