using System.Collections.Generic;
using EpicQuest.Messages;

namespace EpicQuest.Dungeon
{
	public enum ActorDeathType { ThrownItem, RangedAttack }

	/// <summary>
	/// Whether an action succeeded, or the action to perform in its place.
	/// </summary>
	public class ActionResult
	{
		public bool Succeeded { get; set; }
		public ActionBase Alternative { get; set; }
	}

	/// <summary>
	/// An action of one actor. Stage.PerformAction sets Stage and Actor before Perform runs.
	/// </summary>
	public abstract class ActionBase
	{
		public Stage Stage { get; set; }
		public Actor Actor { get; set; }

		public abstract int EnergyCost { get; }

		public abstract ActionResult Perform(List<EventBase> events);

		protected ActionResult Fail()
		{
			return new ActionResult { Succeeded = false };
		}

		protected ActionResult Success()
		{
			return new ActionResult { Succeeded = true };
		}

		protected ActionResult Alternative(ActionBase action)
		{
			return new ActionResult { Alternative = action };
		}

		public static void ConsumeHP(Actor actor, int amount, List<EventBase> events)
		{
			actor.HP -= amount;
		}

		public static void AddBuff(Actor actor, Buff buff, List<EventBase> events)
		{
			actor.Buffs.Add(buff);
		}

		public static void OnActorDeath(Stage stage, Actor dead, Actor killer, List<EventBase> events, ITombstoneData tombstone, ActorDeathType deathType)
		{
			stage.RemoveActor(dead);
			events.Add(new StageActorDiedEvent { actor = dead, killer = killer, deathType = deathType, tombstone = tombstone });
		}
	}
}
