/*
 * Plays whole rounds of the city mode and the battle royale through the engine host. The tests
 * check how holes eat each other, how rivals move and pick targets, and how ranks and rewards are
 * settled at the end. A round is started from the menu, either by pressing view-model commands
 * through GameRun or by the StartRound helper from the RoundTests base class. The tests then wait
 * on Timer flags with EngineHost.RunUntil, whose second argument caps how long it tries before
 * returning false. Helpers either steer the player toward prey each step, or freeze robots by
 * disabling them and place them by hand. ExpUp(1000) calls grow holes, so the size rules decide
 * who eats whom.
 */
using System.Linq;
using Dravetix.ColorRoad;
using Dravetix.DataBinding;
using Dravetix.UI;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RivalRoundTests : RoundTests
    {
        /// <summary>Chases the nearest smaller hole until the player has eaten one.</summary>
        static BaseRobot EatARival()
        {
            BaseRobot eaten = null;
            Assert.True(EngineHost.RunUntil(() =>
            {
                Play.SteerToPrey();
                eaten = Object.FindObjectsOfType<BaseRobot>().FirstOrDefault(r => r.IsDead);
                return eaten != null;
            }, 1800));
            return eaten;
        }

        /// <summary>Grows a rival past the player's hole and has it swallow the hole.</summary>
        static BaseRobot EatThePlayer()
        {
            // Six ExpUp(1000) calls grow the first robot far beyond the player. Placing it on the
            // player's hole lets it swallow the hole within the following frames.
            var robot = Object.FindObjectsOfType<BaseRobot>().First();
            for (int i = 0; i < 6; i++) robot.ExpUp(1000);
            robot.transform.position = Hole.transform.position;
            GameRun.Frames();
            Assert.True(Hole.IsDead);
            return robot;
        }

        [Fact]
        public void NormalRoundRanksTheHolesAndSettlesThePlayersRankAfterEatingARival()
        {
            GameRun.BootToMenu();
            Assert.True(GameRun.Press("MainMenuViewModel.EnterGame"));
            Assert.True(GameRun.Press("MainMenuViewModel.StartGame"));
            Assert.True(GameObject.Find("MainMenuUI/MessageBoxes/VirtualFindMessageBox").activeSelf);
            // The five entries in the matchmaking list line up with the five rank rows checked
            // once the city has loaded.
            Assert.Equal(5, ((ObservableList<VirtualFindItemModel>)GameRun.Read("VirtualFindPlayerViewModel.VirtualList")).Count);
            Assert.True(EngineHost.RunUntil(() => EngineHost.IsLoaded("City") && GameLevelLoader.SceneLoadDone && Timer.isStart));

            var robots = Object.FindObjectsOfType<BaseRobot>();
            Assert.Equal(4, robots.Length);
            Assert.Single(Object.FindObjectsOfType<EnemyController>());
            Assert.Equal(5, ScoreViewModel.Instance.PlayerInfoList.Count);
            // Start positions are kept by index. After three seconds, at least one robot must have
            // moved more than one unit by itself.
            var starts = robots.Select(r => r.transform.position).ToArray();
            EngineHost.RunFor(3f);
            Assert.Contains(robots, r => (r.transform.position - starts[System.Array.IndexOf(robots, r)]).magnitude > 1);

            // The player is grown first so that rivals near it become small enough to eat.
            ScoreViewModel.Instance.player.ExpUp(1000);
            var rival = EatARival();
            // An eat shows the devour text at the start of the score line, and the eat count
            // reaches 1. The eaten rival is later revived, which the next wait observes.
            Assert.StartsWith("吞食对手!", (string)GameRun.Read("FollowBlackHoleMenuViewModel.BlackHoleScoreText"));
            Assert.Equal(1, GameRun.Read("GameMenuViewModel.EatCount"));
            Assert.True(EngineHost.RunUntil(() => !rival.IsDead));

            Assert.True(EngineHost.RunUntil(() => Timer.isGameOver));
            EngineHost.RunFor(1f);
            Assert.True(BoxOpen(ScreenPanelsContainer.GameSettlementMenu));
            var rank = ScoreViewModel.Instance.PlayerRank;
            // The reward row is looked up by the player's final rank, and the gold must equal that
            // row's currency reward exactly.
            var reward = GameDataSet.Instance.gameRewardDataDictionary[rank];
            Assert.Equal(reward.CurrencyReward, PlayerCharacter.Instance.Gold);
            Assert.Equal(rank, ((PlayerRewardModelWrapper)GameRun.Read("ScoreViewModel.PlayerReward")).RankNumber);
            Assert.Equal(5, ((ObservableList<PlayerRewardModel>)GameRun.Read("ScoreViewModel.RewardList")).Count);
        }

        [Fact]
        public void PlayAgainFromTheResultsStartsANewRoundOfTheSameMode()
        {
            StartRound("EnterGame", "ScaleUpPowerUp");
            Assert.True(EngineHost.RunUntil(() => Timer.isGameOver));
            Assert.True(GameRun.Press("InGameStartGameViewModel.GameAgain"));
            Assert.True(BoxOpen(ScreenPanelsContainer.InGameSelectPowerUpMessageBox));
            // SpeedUpPowerUp is picked for the new round, so the hole's speed must match the
            // level-3 move speed in the table. This shows that the power-up picked after the
            // replay took effect.
            Assert.True(GameRun.Press("InGameStartGameViewModel.SpeedUpPowerUp"));
            Assert.True(GameRun.Press("InGameStartGameViewModel.StartGame"));
            Assert.True(BoxOpen(ScreenPanelsContainer.InGameVirtualFindMessageBox));
            Assert.True(EngineHost.RunUntil(() => GameLevelLoader.SceneLoadDone && Timer != null && !Timer.isGameOver && Timer.isStart));
            Assert.True(EngineHost.IsLoaded("City") && EngineHost.IsLoaded("CityAssets1"));
            Assert.Equal(GameDataSet.Instance.GetHoleData(3, LevelMode.Normal).MoveSpeed, Hole.moveSpeed);
        }

        [Fact]
        public void BattleRoyaleEliminatesEatenHolesAndSettlesThePlayersRankWithADoubleReward()
        {
            StartRound("EnterBattleGame", "ScaleUpPowerUp");
            var royale = BattleRoyaleViewModel.Instance;
            // In the royale, eating one rival drops HoleCount from 5 to 4 and turns on battle
            // kills. One frame later the eaten robot is destroyed, leaving three BattleRoyaleRobot
            // objects.
            Assert.Equal(5, royale.HoleCount);
            Hole.ExpUp(1000);
            Assert.True(EngineHost.RunUntil(() =>
            {
                Play.SteerToPrey();
                return royale.HoleCount == 4;
            }, 1800));
            Assert.True(royale.EnableBattleKill);
            GameRun.Frames();
            Assert.Equal(3, Object.FindObjectsOfType<BattleRoyaleRobot>().Length);

            // The wait stops on either condition. The extra second then gives the statistics menu
            // time to open.
            Assert.True(EngineHost.RunUntil(() => Timer.isGameOver || BoxOpen(ScreenPanelsContainer.RoyaleStatisticMenu)));
            EngineHost.RunFor(1f);
            Assert.True(BoxOpen(ScreenPanelsContainer.RoyaleStatisticMenu));
            var gold = PlayerCharacter.Instance.Gold;
            var rank = royale.Rank;
            // The first payout equals the royale reward for the player's rank, and the
            // double-reward button pays it once more.
            Assert.Equal(GameDataSet.Instance.royaleRewardDataDictionary[rank].CurrencyReward, gold);
            Assert.True(GameRun.Press("BattleRoyaleViewModel.DoubleReward"));
            Assert.Equal(2 * gold, PlayerCharacter.Instance.Gold);

            // The round's clock runs out behind the results: nothing is settled or paid again.
            EngineHost.RunFor(Timer.oneRoundTime + 1);
            // This second press is not asserted directly; only the unchanged gold and rank are
            // checked.
            GameRun.Press("BattleRoyaleViewModel.DoubleReward");
            Assert.Equal(2 * gold, PlayerCharacter.Instance.Gold);
            Assert.Equal(rank, royale.Rank);
            Assert.True(BoxOpen(ScreenPanelsContainer.RoyaleStatisticMenu));
        }

        [Fact]
        public void TheMedalLeavesWithAnEliminatedLeaderForTheBestHoleStillInTheRoyale()
        {
            StartRound("EnterBattleGame", "ScaleUpPowerUp");
            var robots = Object.FindObjectsOfType<BattleRoyaleRobot>();
            // Disabling the robots stops their own movement, so only the scores set below decide
            // who holds the medal.
            foreach (var robot in robots) robot.enabled = false;
            BattleRoyaleRobot leader = robots[0], next = robots[1];
            var medal = LevelItemManager.Instance.medal.transform;
            // A score of 200000 against 100000 makes the leader the best hole, so the medal hangs
            // from the leader's pivot.
            ScoreViewModel.Instance.UpdateBalckHoleInfo(next.enemyNameText.text, 100000, 1);
            ScoreViewModel.Instance.UpdateBalckHoleInfo(leader.enemyNameText.text, 200000, 1);
            Assert.Same(leader.medalPivot, medal.parent);

            Hole.ExpUp(1000);
            leader.transform.position = Hole.transform.position;
            GameRun.Frames();
            // A destroyed Unity object compares as false, so this checks that the eaten leader was
            // removed from the scene.
            Assert.False(leader);
            Assert.Same(next.medalPivot, medal.parent);
            // A late eat of the eliminated hole leaves the medal where it is.
            ScoreViewModel.Instance.UpdateBalckHoleInfo(leader.enemyNameText.text, 1000, 1);
            Assert.Same(next.medalPivot, medal.parent);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void EatenPlayerEndsTheBattleRoyaleWithTheKillersName()
        {
            StartRound("EnterBattleGame", "ScaleUpPowerUp");
            var robot = EatThePlayer();
            // The kill message shown in the royale must include the name of the robot that ate the
            // player.
            Assert.Contains(robot.enemyNameText.text, (string)GameRun.Read("BattleRoyaleViewModel.KillInfo"));
            Assert.True(BoxOpen(ScreenPanelsContainer.RoyaleStatisticMenu));
        }

        [Fact]
        public void HoleEatsOnlyALowerLevelHoleWithinTheGapOfTheirSizes()
        {
            StartRound("EnterGame", "ScaleUpPowerUp");
            // The robot is disabled so it stays exactly where it is placed. With the robot grown
            // twice and the player not at all, neither eats the other half a unit apart.
            var robot = Object.FindObjectsOfType<BaseRobot>().First();
            robot.enabled = false;
            robot.transform.position = Hole.transform.position + new Vector3(0.5f, 0, 0);
            for (int i = 0; i < 2; i++) robot.ExpUp(1000);
            GameRun.Frames();
            Assert.False(robot.IsDead);
            Assert.False(Hole.IsDead);

            // After one growth of the player, a robot a full hole size away survives, while a
            // robot 0.1 units away is swallowed.
            Hole.ExpUp(1000);
            robot.transform.position = Hole.transform.position + new Vector3(Hole.HoleSize, 0, 0);
            GameRun.Frames();
            Assert.False(robot.IsDead);
            robot.transform.position = Hole.transform.position + new Vector3(0.1f, 0, 0);
            GameRun.Frames();
            Assert.True(robot.IsDead);
        }

        [Fact]
        public void KillsWithinFiveSecondsCountUpTheComboAndALongerGapStartsAgain()
        {
            StartRound("EnterGame", "ScaleUpPowerUp");
            // Two growths make the player able to eat the robots. Kill drops each victim on the
            // hole, lets it be eaten, then moves it off to (100, 0, 100) before reading the score
            // text.
            Hole.ExpUp(1000);
            Hole.ExpUp(1000);
            var robots = Object.FindObjectsOfType<BaseRobot>();
            foreach (var robot in robots) robot.enabled = false;
            string Kill(BaseRobot robot)
            {
                robot.transform.position = Hole.transform.position;
                GameRun.Frames();
                robot.transform.position = new Vector3(100, 0, 100);
                return (string)GameRun.Read("FollowBlackHoleMenuViewModel.BlackHoleScoreText");
            }
            // Two quick kills in a row give the devour text and then the double-kill text. The
            // six-second wait passes the five-second window, so the third kill starts the count
            // again.
            Assert.StartsWith("吞食对手!", Kill(robots[0]));
            Assert.StartsWith("双杀对手!", Kill(robots[1]));
            EngineHost.RunFor(6f);
            Assert.StartsWith("吞食对手!", Kill(robots[2]));
        }

        [Fact]
        public void ItemsMarkedToReviveComeBackInTheBattleRoyaleAndTheKillZoneKillsWalkers()
        {
            StartRound("EnterBattleGame", "ScaleUpPowerUp");
            // Only a non-car revivable item is used. Moved onto the kill zone, it is deactivated
            // within a single frame.
            var walker = Object.FindObjectsOfType<RevivableItemInfo>().First(i => !i.isCar);
            walker.transform.position = GameObject.Find("KillZone").transform.position;
            GameRun.Frames();
            Assert.False(walker.gameObject.activeSelf);

            // Although its type is unrevivable, the killed bench is active again within eleven
            // seconds in this royale round.
            var bench = Object.FindObjectsOfType<UnrevivableItemInfo>().First();
            bench.Kill();
            GameRun.Frames();
            Assert.False(bench.gameObject.activeSelf);
            EngineHost.RunFor(11f);
            Assert.True(bench.gameObject.activeSelf);
        }

        /// <summary>Holds every robot still, far from the city and from one another.</summary>
        static BaseRobot[] ParkRobots()
        {
            // Robot i is placed at z = 100 - 30i, for example 100, 70, 40 and 10 for four robots,
            // so neighbours are 30 units apart.
            var robots = Object.FindObjectsOfType<BaseRobot>();
            for (int i = 0; i < robots.Length; i++)
            {
                robots[i].enabled = false;
                robots[i].transform.position = new Vector3(100, 0, 100 - 30 * i);
            }
            return robots;
        }

        /// <summary>The city's own rival at level 3.</summary>
        static EnemyController Rival()
        {
            var enemy = Object.FindObjectOfType<EnemyController>();
            enemy.ExpUp(1000);
            enemy.ExpUp(1000);
            return enemy;
        }

        [Fact]
        public void RivalsChaseASmallerHoleInTheirRangeUntilTheyEatIt()
        {
            GameRun.BootToMenu();
            Assert.True(GameRun.Press("MainMenuViewModel.EnterGame"));
            Assert.True(GameRun.Press("MainMenuViewModel.StartGame"));
            // Every robot of this city is a hard one.
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<BlackHoleCreater>() != null));
            // A weight of 1 for prefabs carrying a HardRobot and 0 for all others leaves only hard
            // robots to spawn. The weights are set after the creator exists but before the round
            // timer starts.
            foreach (var rival in Object.FindObjectOfType<BlackHoleCreater>().enemySpawnConfig[0].enemyConfig)
                rival.weight = rival.prefab.GetComponent<HardRobot>() ? 1 : 0;
            Assert.True(EngineHost.RunUntil(() => Timer != null && Timer.isStart));
            var preys = ParkRobots();
            // The cast holds because every spawned robot is a hard one. The hard robot's lock
            // range is set to (5, 5), and it is grown twice.
            var hard = (HardRobot)preys[3];
            hard.targetLockRange = new Vector2(5, 5);
            hard.ExpUp(1000);
            hard.ExpUp(1000);
            var enemy = Rival();
            // Adding the Enemy tag lets the city rival target other holes as well as items.
            enemy.targetTags = new[] { Tag.Item, Tag.Enemy };
            var hunters = new PlayerController[] { enemy, hard };
            // Each hunter is placed at x = -60 with its prey six units west at x = -66. The two
            // pairs sit at z = -60 and z = -20. Each prey must die within 300, and the hunter's
            // name labels a failure.
            for (int i = 0; i < hunters.Length; i++)
            {
                hunters[i].enabled = true;
                hunters[i].transform.position = new Vector3(-60, 0, -60 + 40 * i);
                preys[i].transform.position = new Vector3(-66, 0, -60 + 40 * i);
                Assert.True(EngineHost.RunUntil(() => preys[i].IsDead, 300), hunters[i].name);
            }
        }

        [Fact]
        public void RivalLeavesTheSpotOfAChasedItemThatIsEaten()
        {
            StartRound("EnterGame");
            ParkRobots();
            var enemy = Rival();
            // The rival must first be idle. A bench that does not revive is then put five units
            // east of it, and the rival has to come within 3 units.
            Assert.True(EngineHost.RunUntil(() => enemy.isNoTarget));
            enemy.transform.position = new Vector3(-60, 0, -60);
            var bench = Object.FindObjectsOfType<UnrevivableItemInfo>().First();
            bench.reviveInRoyaleMode = false;
            bench.transform.position = new Vector3(-55, 0, -60);
            Assert.True(EngineHost.RunUntil(() => (enemy.transform.position - bench.transform.position).magnitude < 3, 600));
            var spot = bench.transform.position;
            // Once the bench is killed, 1.5 seconds later the rival must be more than 3 units from
            // the spot where the bench stood.
            bench.Kill();
            EngineHost.RunFor(1.5f);
            Assert.True((enemy.transform.position - spot).magnitude > 3);
        }

        [Fact]
        public void SpeedUpKeepsThePlayersSpeedThroughADeathAndRevival()
        {
            StartRound("EnterGame", "SpeedUpPowerUp");
            // The player is eaten and then revived, and the move speed must still be the level-3
            // speed from the table.
            EatThePlayer();
            Assert.True(EngineHost.RunUntil(() => !Hole.IsDead));
            Assert.Equal(GameDataSet.Instance.GetHoleData(3, LevelMode.Normal).MoveSpeed, Hole.moveSpeed);
        }

        [Fact]
        public void RivalsPastTheEndOfTheNameListTakeTheFallbackName()
        {
            GameRun.BootToMenu();
            var names = GameDataSet.Instance.nameDataList;
            // Cutting the list to three names for four robots leaves the fourth robot with the
            // fallback "Debug Name". The finally puts the shared list back for later tests.
            GameDataSet.Instance.nameDataList = names.Take(3).ToList();
            try
            {
                Assert.True(Play.StartRound("EnterGame"));
                Assert.True(EngineHost.RunUntil(() => Timer.isStart));
                var rivals = Object.FindObjectsOfType<BaseRobot>().Select(r => r.enemyNameText.text);
                Assert.Equal(names.Take(3).Append("Debug Name").OrderBy(n => n), rivals.OrderBy(n => n));
            }
            finally
            {
                GameDataSet.Instance.nameDataList = names;
            }
        }

        [Fact]
        public void RankRowsTakeAPlainNameWithColorInItAndAnnounceTheMedalOfANewRank()
        {
            GameRun.BootToMenu();
            // A player name containing "color" must come back unchanged from GetPlayerName, with
            // no error logged.
            GameRun.Enter("MainMenuViewModel.PlayerName", "color");
            Assert.True(Play.StartRound("EnterGame"));
            var row = ScoreViewModel.Instance.PlayerInfoList.Single(p => p.IsPlayer);
            Assert.Equal("color", row.GetPlayerName(row.PlayerName));
            Assert.Empty(EngineHost.Errors);

            // Setting the rank on a bare model must raise ShowIcon on the wrapper that wraps it.
            var model = new PlayerRewardModel();
            var changed = new System.Collections.Generic.List<string>();
            new PlayerRewardModelWrapper(model).PropertyChanged += (sender, name) => changed.Add(name);
            model.RankNumber = 2;
            Assert.Contains("ShowIcon", changed);
        }

        [Fact]
        public void RobotsChaseOnlyItemsTheirSizeAllows()
        {
            GameRun.BootToMenu();
            Assert.True(Play.StartRound("EnterGame"));
            // The round has started but its timer has not. Every item is raised to require size
            // 100, and only the Tree bait is lowered to 1.
            Assert.False(Timer.isStart);
            var items = Object.FindObjectsOfType<ItemInfo>();
            foreach (var item in items) item.robotRequireSize = 100;
            var bait = items.First(i => i.itemId == "Tree");
            bait.robotRequireSize = 1;
            // Waiting until the bait can no longer be locked or has gone inactive shows that a
            // robot went after it. Every other item must still be lockable.
            Assert.True(EngineHost.RunUntil(() => !bait.CanLock() || !bait.gameObject.activeSelf, 600));
            Assert.All(items.Where(i => i != bait), item => Assert.True(item.CanLock()));
        }
    }
}
