// Types that the code names under a second name, joined to the fuller one.
global using MonsterField = Zenrilin.Model.SimpleMonster.MonsterField;
global using RewardType = Zenrilin.Model.DailyRewardType;
global using CombatPhase = Zenrilin.Model.Phase;
global using DailyEventType = Zenrilin.Model.DailyEvent.EventType;
global using EventType = Zenrilin.Model.DailyEvent.EventType;
