/*
 * Event data naming one WatchNode, with a Handled flag that starts false and that handlers may
 * set. ToString returns the node's text and throws a NullReferenceException when the node is null.
 */
using System;

namespace Annotations
{
   public sealed class NodeEventArgs : EventArgs
   {
      private WatchNode node;
      private bool handled;
      public NodeEventArgs(WatchNode node)
      {
         this.node = node;
         Handled = false;
      }
      public WatchNode Node
      {
         get
         {
            return node;
         }
      }
      public bool Handled
      {
         get
         {
            return handled;
         }
         set
         {
            handled = value;
         }
      }
      public override string ToString()
      {
         return node.ToString();
      }
   }
}
