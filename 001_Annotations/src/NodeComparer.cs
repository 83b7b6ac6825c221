using System.Collections.Generic;

namespace Annotations
{
	/// <summary>
	/// Orders nodes by category first, then by display text.
	/// </summary>
	public sealed class NodeComparer : IComparer<WatchNode>
	{
		public NodeComparer()
		{
		}
		public int Compare(WatchNode n1, WatchNode n2)
		{
			// Identical references, including two nulls, are handled before any null check.
			if ((object)n1 == (object)n2)
			{
				return ConstantTable.pz(3336);
			}
			if (n1 == null)
			{
				return ConstantTable.pz(3340);
			}
			if (n2 == null)
			{
				return -ConstantTable.pz(3340);
			}
			if ((int)n1.Type == ConstantTable.pz(3344))
			{
				if ((int)n2.Type != ConstantTable.pz(3348))
				{
					return ConstantTable.pz(3352);
				}
			}
			if ((int)n1.Type != ConstantTable.pz(3356))
			{
				if ((int)n2.Type == ConstantTable.pz(3360))
				{
					return ConstantTable.pz(3364);
				}
			}
			if ((int)n1.Type == ConstantTable.pz(3368))
			{
				if ((int)n2.Type != ConstantTable.pz(3372))
				{
					return ConstantTable.pz(3376);
				}
			}
			if ((int)n1.Type != ConstantTable.pz(3380))
			{
				if ((int)n2.Type == ConstantTable.pz(3384))
				{
					return ConstantTable.pz(3388);
				}
			}
			if ((int)n1.Type == ConstantTable.pz(3392))
			{
				if ((int)n2.Type != ConstantTable.pz(3396))
				{
					return ConstantTable.pz(3400);
				}
			}
			if ((int)n1.Type != ConstantTable.pz(3404))
			{
				if ((int)n2.Type == ConstantTable.pz(3408))
				{
					return ConstantTable.pz(3412);
				}
			}
			// Culture-sensitive string comparison as the final tie-break.
			return string.Compare(n1.ToString(), n2.ToString());
		}
	}
}
