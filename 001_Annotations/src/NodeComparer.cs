/*
 * Orders WatchNodes for the tree. The same reference compares as one table constant, and a null
 * argument gets a table value whose sign flips with the argument order. Three pairs of checks
 * compare each node's Type with table values and may return a fixed table result. When none
 * applies, the result comes from string.Compare on the nodes' ToString text, which is the Name.
 */
using System.Collections.Generic;

namespace Annotations
{
	public sealed class NodeComparer : IComparer<WatchNode>
	{
		public NodeComparer()
		{
		}
		public int Compare(WatchNode n1, WatchNode n2)
		{
			// This is reference equality, so two distinct nodes with the same name still reach the
			// later checks.
			if (n1 == n2)
			{
				return ConstantTable.GetInt(3336);
			}
			if (n1 == null)
			{
				return ConstantTable.GetInt(3340);
			}
			if (n2 == null)
			{
				// The value is negated so that swapping the arguments flips the sign for the null
				// case.
				return -ConstantTable.GetInt(3340);
			}
			if ((int)n1.Type == ConstantTable.GetInt(3344))
			{
				if ((int)n2.Type != ConstantTable.GetInt(3348))
				{
					return ConstantTable.GetInt(3352);
				}
			}
			if ((int)n1.Type != ConstantTable.GetInt(3356))
			{
				if ((int)n2.Type == ConstantTable.GetInt(3360))
				{
					return ConstantTable.GetInt(3364);
				}
			}
			if ((int)n1.Type == ConstantTable.GetInt(3368))
			{
				if ((int)n2.Type != ConstantTable.GetInt(3372))
				{
					return ConstantTable.GetInt(3376);
				}
			}
			if ((int)n1.Type != ConstantTable.GetInt(3380))
			{
				if ((int)n2.Type == ConstantTable.GetInt(3384))
				{
					return ConstantTable.GetInt(3388);
				}
			}
			if ((int)n1.Type == ConstantTable.GetInt(3392))
			{
				if ((int)n2.Type != ConstantTable.GetInt(3396))
				{
					return ConstantTable.GetInt(3400);
				}
			}
			if ((int)n1.Type != ConstantTable.GetInt(3404))
			{
				if ((int)n2.Type == ConstantTable.GetInt(3408))
				{
					return ConstantTable.GetInt(3412);
				}
			}
			// string.Compare uses the current culture, and a null name sorts before any other
			// name.
			return string.Compare(n1.ToString(), n2.ToString());
		}
	}
}
