/*
 * Contract for a soft mask: two status flags, paired get and release of replacement materials, and
 * child transform updates.
 */
using UnityEngine;

namespace SoftMasking
{
	public interface ISoftMask
	{
		bool isAlive { get; }
		bool isMaskingEnabled { get; }

		Material GetReplacement(Material original);
		void ReleaseReplacement(Material replacement);
		void UpdateTransformChildren(Transform transform);
	}
}
