// Stand-in for the game's server: the gems. A gem sells for 100 essence a level; one goes into a
// monster's slot of its kind (1 first and 2 second for a stat gem, 3 for a skill gem) and comes
// out for its level's fee (Gem.gemRemoveInfo); a gem goes up a level fed four free gems of its
// level, for the fee of the level it reaches (Gem.gemUpgradeInfo), with that level's value from
// its gemLevelValueMap. A stage's gem (data.json's stageGems, by "theme-stage") joins the
// inventory when the stage is cleared; no odds are worked out.
using System.Collections.Generic;
using Zenrilin.Model;

namespace GameServer
{
	public partial class Data
	{
		public Dictionary<string, Gem> stageGems;			// the gem a stage gives, by "theme-stage"
	}

	public partial class World
	{
		const int GemSourcesToUpgrade = 4;
		long nextGemNum = 1000;

		void AddGemRoutes()
		{
			routes["/api/inventory/sellgem"] = c => SellGems(c, System.Array.ConvertAll(c.Longs("playerGemNums"), n => OwnedGem(c, n)));
			routes["/api/inventory/gem/install"] = c => InstallGem(c, c.Int("kind"), Owned(c, c.Longs("playerMonsterNum")[0]), OwnedGem(c, c.Longs("playerGemNum")[0]));
			routes["/api/inventory/gem/uninstall"] = c => UninstallGem(c, c.Int("kind"), Owned(c, c.Longs("playerMonsterNum")[0]), OwnedGem(c, c.Longs("playerGemNum")[0]));
			routes["/api/inventory/gemup"] = c => UpgradeGem(c, OwnedGem(c, c.Longs("targetPlayerGemNum")[0]), System.Array.ConvertAll(c.Longs("sourcePlayerGemNums"), n => OwnedGem(c, n)));
		}

		Gem OwnedGem(Call c, long playerGemNum)
		{
			Gem gem = c.Player.inventory.playerGems.Find(g => g.playerGemNum == playerGemNum);
			if (gem == null)
				throw new ApiError(4601, "NO_GEM");
			return gem;
		}

		/// <summary>A stage's gem, when it has one, as a new gem of the player's.</summary>
		Gem StageGem(string stage)
		{
			Gem gem;
			if (data.stageGems == null || !data.stageGems.TryGetValue(stage, out gem))
				return null;
			gem = Copy(gem);
			gem.playerGemNum = nextGemNum++;
			return gem;
		}

		void GiveGem(Call c, Gem gem)
		{
			c.Player.inventory.playerGems.Add(gem);
			c.Modify.insertGems = c.Modify.insertGems ?? new List<Gem>();
			c.Modify.insertGems.Add(gem);
		}

		void RemoveGems(Call c, Gem[] gems)
		{
			if (System.Array.Exists(gems, g => g.IsUsing))
				throw new ApiError(4602, "GEM_IN_USE");
			c.Modify.deleteGemNums = new List<long>();
			foreach (Gem gem in gems)
			{
				c.Player.inventory.playerGems.Remove(gem);
				c.Modify.deleteGemNums.Add(gem.playerGemNum);
			}
		}

		object SellGems(Call c, Gem[] gems)
		{
			RemoveGems(c, gems);
			foreach (Gem gem in gems)
				AddMoney(c.Player.player, MoneyType.ESSENCE, gem.gemLevel * 100);
			return true;
		}

		static long GemInSlot(Monster monster, int kind)
		{
			return kind == 1 ? monster.gemFirst : kind == 2 ? monster.gemSecond : monster.gemSkill;
		}

		static void SetGemSlot(Monster monster, int kind, long playerGemNum)
		{
			if (kind == 1)
				monster.gemFirst = playerGemNum;
			else if (kind == 2)
				monster.gemSecond = playerGemNum;
			else
				monster.gemSkill = playerGemNum;
		}

		object InstallGem(Call c, int kind, Monster monster, Gem gem)
		{
			if (kind < 1 || kind > 3 || gem.IsSkillGem != (kind == 3))
				throw new ApiError(4603, "WRONG_GEM_SLOT");
			if (gem.IsUsing || GemInSlot(monster, kind) > 0)
				throw new ApiError(4604, "GEM_SLOT_FULL");
			SetGemSlot(monster, kind, gem.playerGemNum);
			gem.installed = 1;
			c.Modify.modifyMonsters = new List<Monster> { monster };
			c.Modify.modifyGems = new List<Gem> { gem };
			return true;
		}

		object UninstallGem(Call c, int kind, Monster monster, Gem gem)
		{
			if (kind < 1 || kind > 3 || GemInSlot(monster, kind) != gem.playerGemNum)
				throw new ApiError(4605, "NO_GEM_IN_SLOT");
			GemFee fee = Gem.gemRemoveInfo[gem.gemLevel];
			Pay(c, fee.nep > 0 ? MoneyType.NEP : MoneyType.ESSENCE, fee.nep > 0 ? fee.nep : fee.essence);
			SetGemSlot(monster, kind, 0);
			gem.installed = 0;
			c.Modify.modifyMonsters = new List<Monster> { monster };
			c.Modify.modifyGems = new List<Gem> { gem };
			return true;
		}

		object UpgradeGem(Call c, Gem target, Gem[] sources)
		{
			GemFee fee;
			if (sources.Length != GemSourcesToUpgrade || System.Array.Exists(sources, g => g == target || g.gemLevel != target.gemLevel)
				|| !Gem.gemUpgradeInfo.TryGetValue(target.gemLevel + 1, out fee))
				throw new ApiError(4606, "NOT_UPGRADABLE_GEM");
			if (!c.Player.player.HasMoney(MoneyType.ESSENCE, fee.essence) || !c.Player.player.HasMoney(MoneyType.NEP, fee.nep))
				throw new ApiError(4303, "NOT_ENOUGH_MONEY");
			RemoveGems(c, sources);
			AddMoney(c.Player.player, MoneyType.ESSENCE, -fee.essence);
			AddMoney(c.Player.player, MoneyType.NEP, -fee.nep);
			target.gemLevel++;
			double value;
			if (target.gemLevelValueMap != null && target.gemLevelValueMap.TryGetValue(target.gemLevel.ToString(), out value))
				target.gemValue = value;
			c.Modify.modifyGems = new List<Gem> { target };
			return true;
		}
	}
}
