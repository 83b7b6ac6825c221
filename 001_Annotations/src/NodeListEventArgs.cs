/*
 * Event data holding a list of WatchNodes. The list passed in is kept as the same instance, not
 * copied.
 */
using System;
using System.Collections.Generic;

namespace Annotations
{
	public sealed class NodeListEventArgs : EventArgs
	{
		private List<WatchNode> nodes;
		public NodeListEventArgs(List<WatchNode> list)
		{
			nodes = list;
		}
		public List<WatchNode> Nodes {
			get {
				return nodes;
			}
		}
	}
}
