/*
 * An attribute that takes one string argument and stores nothing from it.
 */
using System;

namespace Annotations
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
