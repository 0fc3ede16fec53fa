// The clips whose animation events the game's scripts wait for (their events and times, as the clip files hold them):
// the monsters' attacks and skills, the summon's opening, a rock's or old tree's removal, the battle banners; and the
// quit dialog that the back key opens in the City.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MonsterLife.Start
{
	public static partial class GameHost
	{
		/// <summary>A clip sending step at each of stepTimes, then end (if any) at its length.</summary>
		public static AnimationClip Clip(float length, string end, string step = null, params float[] stepTimes)
		{
			AnimationEvent[] steps = stepTimes.Select(t => new AnimationEvent { time = t, functionName = step }).ToArray();
			return new AnimationClip { events = end == null ? steps : steps.Append(new AnimationEvent { time = length, functionName = end }).ToArray() };
		}

		/// <summary>Gives go an Animator whose controller holds these states (it starts in the first).</summary>
		public static Animator Animate(GameObject go, params (string state, AnimationClip clip)[] states)
		{
			RuntimeAnimatorController controller = new RuntimeAnimatorController();
			foreach ((string state, AnimationClip clip) in states) controller.AddState(state, clip);
			Animator animator = go.AddComponent<Animator>();
			animator.runtimeAnimatorController = controller;
			return animator;
		}

		/// <summary>
		/// A monster's states: the attack's clip sends AttackAction per stab (Monster6 and Monster15 stab three times), then
		/// FinishAttack; the skills' clips send SkillAction per step of its script's skill, then FinishSkill.
		/// </summary>
		private static void MonsterClips(GameObject go, int scriptId)
		{
			float[] stabs = scriptId == 6 || scriptId == 15 ? new[] { 0.2f, 0.35f, 0.5f } : new[] { 0.3f };
			int steps = SkillSteps(scriptId);
			AnimationClip skill = Clip(0.5f + 0.2f * steps, "FinishSkill", "SkillAction", Enumerable.Range(0, steps).Select(i => 0.3f + 0.2f * i).ToArray());
			Animate(go, ("Idle", new AnimationClip()), ("Walk", new AnimationClip()), ("Run", new AnimationClip()), ("Win", new AnimationClip()),
				("Attack", Clip(0.6f, "FinishAttack", "AttackAction", stabs)), ("Skill", skill), ("Attack2", skill), ("Attack3", skill));
		}

		/// <summary>
		/// The summon reveal, hidden until a summon shows it: its clip (played again each time it shows) ends the opening with
		/// FinishAnimation1; a tap on the unit shown goes on to the next (DeleteUnit).
		/// </summary>
		private static void SummonReveal(SummonAnimation sa)
		{
			Animate(sa.gameObject, ("Summon", Clip(1.5f, "FinishAnimation1")));
			GameObject unit = Get<GameObject[]>(sa, "animationObjects")[2];
			unit.AddComponent<Image>();
			unit.AddComponent<Button>().onClick.AddListener(sa.DeleteUnit);
			sa.gameObject.SetActive(false);
		}

		/// <summary>A rock's or old tree's removal: its RemoveTrigger state's clip ends with Remove.</summary>
		private static void ObstacleRemoval(BuildingObstacle obstacle)
		{
			Set(obstacle, "animator", Animate(obstacle.gameObject, ("Idle", new AnimationClip()), ("RemoveTrigger", Clip(1f, "Remove"))));
		}
	}
}
