/*
 * Event data carrying the WatchProject chosen in the discovery control. The property is settable,
 * so a handler can swap in another project.
 */
using System;

namespace Annotations
{
   public sealed class DiscoveryEventArgs : EventArgs
   {
      private OpcWatch.WatchProject project;
      public DiscoveryEventArgs(OpcWatch.WatchProject project)
      {
            Project = project;
      }
      public OpcWatch.WatchProject Project
      {
         get
         {
            return project;
         }
         set
         {
            project = value;
         }
      }
   }
}
