/*
 * Serializable exception type that carries only a caller-supplied message.
 */
using System;

namespace MimeLio
{
	[Serializable]
	public class AccessDeniedException:Exception
	{
		public AccessDeniedException(string msg)
			: base(msg) {
		}
	}
}
