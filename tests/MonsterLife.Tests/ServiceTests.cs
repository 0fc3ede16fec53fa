using System;
using System.Collections.Generic;
using System.Linq;
using JALNEDOR;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace MonsterLife.Tests
{
	public class ServiceTests : GameTest
	{
		/// <summary>
		/// Static so that GlobalSuccess, a static method group, can reach it. It keeps every result
		/// type name the global success hook receives.
		/// </summary>
		private static readonly List<string> globalHook = new List<string>();

		private static void GlobalSuccess(CommonJoExtentions result) { globalHook.Add(result.GetType().Name); }

		private static Button FailureButton(string name)
		{
			return UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>().GetComponentsInChildren<Button>().First(b => b.name == name);
		}

		[Fact]
		public void QueuedRequestsRunInOrderAndCallTheGlobalAndTheCallersSuccess()
		{
			// The list is shared by all tests in the class, so it is emptied first. Only the three
			// results queued below are then counted.
			globalHook.Clear();
			Service.RegisterResultSuccess(GlobalSuccess);
			List<string> order = new List<string>();

			Service.Execute<TblUserDtoMirror>(ServiceAuthor.Evvibex, Evvibex.RegisterUser, null, null, null, r => order.Add("first " + r.level), null);
			Service.Execute<UserJo>(ServiceAuthor.Evvibex, Evvibex.LoadMstUserList, null, null, null, r => order.Add("levels " + r.mstUserDtoList.Count), null);
			Service.Execute<TblUserDtoMirror>(ServiceAuthor.Evvibex, Evvibex.RegisterUser, null, null, null, r => order.Add("second " + r.level), null);

			// All three requests are queued before any is answered, so the order below is the
			// order they were queued in.
			Assert.True(Engine.RunUntil(() => order.Count == 3, 100));
			// RegisterUser's reply reports level 1. The master user list has 30 rows, the same
			// count the title download checks.
			Assert.Equal(new[] { "first 1", "levels 30", "second 1" }, order);
			Assert.Equal(new[] { "Evvibex/RegisterUser", "Evvibex/LoadMstUserList", "Evvibex/RegisterUser" }, Server.Calls);
			// The global hook runs for every result, alongside each caller's own success callback.
			Assert.Equal(new[] { "TblUserDtoMirror", "UserJo", "TblUserDtoMirror" }, globalHook);
		}

		[Fact]
		public void AFailedRequestShowsTheFailureDialogAndRetrySendsItAgain()
		{
			Server.Failing.Add("LoadMstUserList");
			int failures = 0;
			UserJo levels = null;
			Service.Execute<UserJo>(ServiceAuthor.Evvibex, Evvibex.LoadMstUserList, null, null, null, r => levels = r, () => failures++);
			// Queued behind the failing request. It must not reach the server while the failure
			// dialog is open.
			Service.Execute<TblUserDtoMirror>(ServiceAuthor.Evvibex, Evvibex.RegisterUser, null, null, null, null, null);

			Assert.True(Engine.RunUntil(() => failures == 1, 100));
			Engine.Run(1f);
			Assert.True(UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>().gameObject.activeSelf);
			// Only the failed call went out. The failure stops the queue before RegisterUser is
			// sent.
			Assert.Single(Server.Calls);

			Server.Failing.Clear();
			// Retry sends the failed request again first, then the queue goes on. That makes three
			// calls in all, in the order asserted below.
			Tap(FailureButton("Retry"));

			Assert.True(Engine.RunUntil(() => Server.Calls.Count == 3, 100));
			Assert.NotNull(levels);
			// Once the retry succeeds, the failure dialog is destroyed, not just hidden.
			Assert.Null(UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>());
			Assert.Equal(new[] { "Evvibex/LoadMstUserList", "Evvibex/LoadMstUserList", "Evvibex/RegisterUser" }, Server.Calls);
		}

		[Fact]
		public void RebootDropsTheQueueAndGoesBackToTitle()
		{
			EnterCity();
			Server.Failing.Add("LoadMstUserList");
			Service.Execute<UserJo>(ServiceAuthor.Evvibex, Evvibex.LoadMstUserList, null, null, null, null, null);
			Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<FailureServiceCanvas>() != null, 100);

			Tap(FailureButton("Reboot"));

			Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("Title").isLoaded, 300));
			Assert.False(SceneManager.GetSceneByName("City").isLoaded);
			// After the reboot a new request is still answered. The dropped failed request does
			// not block the queue.
			bool answered = false;
			Server.Failing.Clear();
			Service.Execute<UserJo>(ServiceAuthor.Evvibex, Evvibex.LoadMstUserList, null, null, null, r => answered = true, null);
			Assert.True(Engine.RunUntil(() => answered, 100));
		}

		[Fact]
		public void ServerTimeFollowsTheReply()
		{
			// A fixed server time, far from the device clock, so a time taken from the device
			// would fall outside the range below.
			DateTime serverNow = new DateTime(2030, 1, 2, 3, 4, 5);
			Server.Now = () => serverNow;
			bool answered = false;

			Service.Execute<UserJo>(ServiceAuthor.Evvibex, Evvibex.LoadMstUserList, null, null, null, r => answered = true, null);

			Assert.True(Engine.RunUntil(() => answered, 100));
			// ServerTime follows the reply's time. The range allows up to 5 seconds of run time
			// after it.
			Assert.InRange((Service.ServerTime - serverNow).TotalSeconds, 0, 5);
		}
	}
}
