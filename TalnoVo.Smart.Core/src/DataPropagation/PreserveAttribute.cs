/*
 * Marker attribute with two flags, applied to the propagator classes.
 */
using System;

namespace TalnoVo.Smart.Core.DataPropagation
{
	public sealed class PreserveAttribute : Attribute
	{
		public bool AllMembers;
		public bool Conditional;
	}
}
