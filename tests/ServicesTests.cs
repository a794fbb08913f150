using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Xunit;

namespace Tests
{
	public class ServicesTests
	{
		static dynamic singleton(Game game, string name)
		{
			return game.find_type("Singleton`1").MakeGenericType(game.find_type(name)).GetProperty("Instance").GetValue(null);
		}

		static Action<string> on_failure(Game game, StrongBox<string> failure)
		{
			Action<string> listener = reason => failure.Value = reason;
			game.find_type("IAPManager").GetEvent("on_purchase_failed_event").AddEventHandler(null, listener);
			return listener;
		}

		[Fact]
		public void an_unpaid_purchase_grants_nothing_and_raises_the_failure_event()
		{
			using (Game game = new Game())
			{
				StrongBox<string> failure = new StrongBox<string>();
				on_failure(game, failure);
				dynamic iap = singleton(game, "IAPManager");
				iap.initialize(false);

				iap.get_offer_by_name("space").purchase(null, null);

				Assert.NotNull(failure.Value);
				Assert.Equal(0, (int)game.type("SaveSystem").get_int("machine_two_unlocked", 0));
			}
		}

		[Fact]
		public void a_paid_entitlement_is_restored_and_not_sold_twice()
		{
			using (Game game = new Game())
			{
				StrongBox<string> failure = new StrongBox<string>();
				on_failure(game, failure);
				dynamic iap = singleton(game, "IAPManager");
				iap.initialize(false);

				game.type("Store").pay_next_purchase();
				iap.get_offer_by_name("space").purchase(null, null);
				Assert.Null(failure.Value);

				iap.initialize(true);
				Assert.Equal(1, (int)game.type("SaveSystem").get_int("machine_two_unlocked", 0));
				iap.get_offer_by_name("space").purchase(null, null);
				Assert.NotNull(failure.Value);
			}
		}

		[Fact]
		public void a_completed_rewarded_video_reaches_the_reward_listener()
		{
			using (Game game = new Game())
			{
				game.type("TapjoyUnity.TJPlacement").fill_next_requests(true, 25);
				dynamic ads = System.Activator.CreateInstance(game.find_type("UnityEngine.GameObject"), "Ads");
				ads.AddComponent(game.find_type("TapjoyAdapter"));
				game.type("AdSystem").initialize();
				game.run("wait 1");

				Type reward_type = game.find_type("RewardInfo");
				StrongBox<object> reward = new StrongBox<object>();
				ParameterExpression parameter = Expression.Parameter(reward_type.MakeByRefType());
				Delegate listener = Expression.Lambda(game.find_type("AdSystem+RewardGrantedDelegate"),
					Expression.Assign(Expression.Field(Expression.Constant(reward), "Value"), Expression.Convert(parameter, typeof(object))),
					parameter).Compile();
				game.find_type("AdSystem").GetEvent("OnRewardGrantedEvent").AddEventHandler(null, listener);

				game.type("AdSystem").show_incentivized("offer_wall", null);
				game.run("wait 5");

				Assert.NotNull(reward.Value);
				Assert.Equal("offer_wall", (string)reward_type.GetField("m_placement_alias").GetValue(reward.Value));
				Assert.Equal(25, Convert.ToInt32(reward_type.GetField("m_reward_amount").GetValue(reward.Value)));
			}
		}
	}
}
