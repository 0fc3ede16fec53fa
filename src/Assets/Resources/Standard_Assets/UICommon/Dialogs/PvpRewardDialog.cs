/*
 * Reward dialog that changes DialogScale only by returning 0.95 as its backAlpha.
 */
using UnityEngine;
using uTools;

public class PvpRewardDialog : DialogScale
{
	protected override float backAlpha { get { return 0.95f; } }
}
