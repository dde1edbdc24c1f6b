/*
 * Walks a player session from the login page into a quest battle by tapping named objects, then
 * checks the battle HUD, a giant boss, HP displays, attribute damage, attack ranges, ultra-skill
 * fields and bad statuses against live unit state. ToBattle and PlayUntil are also used by other
 * test classes: the first taps a fixed route into the first quest's battle, the second advances
 * game time frame by frame until a named object appears. Battle and Unit read the context of the
 * BattleMainPage on screen, so they only work once a battle has opened.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
    // From the login page through the quest flow (first quest step, first helper, first party) into its battle.
    internal static PlayerSession ToBattle(string dataFolder = null)
    {
        // The session is handed back undisposed; each caller wraps it in using so it closes when
        // the test ends.
        var session = new PlayerSession(dataFolder);
        foreach (string button in new[] { "LoginButton", "GoQuestButton", "City_2", "SubQuestBase(Clone)0", "FriendSelectBase(Clone)", "StartButton" })
            session.Tap(button);
        return session;
    }

    // Game time passes until the object shows (a battle is fought, an effect ends).
    internal static void PlayUntil(PlayerSession session, string path, float seconds = 60f)
    {
        // t counts simulated seconds, one Player.FrameTime per step, so the budget is game time
        // rather than wall time; the loop ends early on the first frame Find sees the object.
        for (float t = 0; t < seconds && session.Player.Find(path) == null; t += Player.FrameTime)
        {
            // Before each frame Host waits on outstanding requests with 5000 as its limit, then
            // steps exactly one frame.
            Host.WaitForRequests(5000);
            Host.Step(Player.FrameTime);
        }
        // Run is called once more whether the loop found the object or ran out; on failure the
        // message carries the whole Screen text to show where play stopped.
        session.Player.Run();
        Assert.True(session.Player.Find(path) != null, path + " did not show:\n" + session.Screen);
    }

    /// <summary>
    /// FindObjectOfType returns null when no BattleMainPage exists, and reading battleContext then
    /// throws, so this only works while a battle page is open.
    /// </summary>
    internal static BattleContext Battle => Object.FindObjectOfType<BattleMainPage>().battleContext;

    /// <summary>
    /// First throws when no unit carries the name and takes the earliest in Battle.all when several
    /// do; Cast throws if any entry of all is not a BattleUnit.
    /// </summary>
    internal static BattleUnit Unit(string name) =>
        Battle.all.Cast<BattleUnit>().First(u => u.unitContext.initialParameter.name == name);

    [Fact]
    public void TheHudInvokesSkillsAutoBattleAndSpeedAndPauseThenRetireGoesHome()
    {
        using (var session = ToBattle())
        {
            // The wave label reads 1 of 2 with the current wave wrapped in a colour tag; the
            // quotes make it match the label's whole text.
            Assert.Contains("\"BATTLE:[FBC500]1[-]/2\"", session.Screen);
            session.PassTime(1.5f);
            // Lina's thumbnail: her skill lays her curse, the battle's only one (no quest enemy uses its skill)
            BattleUnit slime = Unit("Slime");
            slime.gameObject.AddComponent<UnrivaledStatus>();   // the slime outlasts the blows, and only the curse takes hold
            // Any status the slime already carries is ended first, since the wait below stops at
            // the first non-null status and would otherwise see the old one.
            slime.unitContext.parameter.badStatus?.ForceFinish();
            // Level 7 keeps a status off, as the poison test shows; blocking these three leaves
            // fewer statuses competing for the single badStatus slot the wait below watches.
            foreach (BadStatus other in new[] { BadStatus.Silence, BadStatus.Blindness, BadStatus.Petrifaction })
                slime.unitContext.parameter.resistances[(int)other] = (ResistanceLevel)7;
            // Probability 1 makes the curse range lay its status on every hit instead of by
            // chance.
            Unit("Lina").GetComponentsInChildren<AttackRangeTrigger>(true).First(r => r.badStatus == BadStatus.Curse).badStatusProbability = 1f;
            session.Tap("thumbnail3");
            // Up to five seconds of frames pass, stopping on the first frame that gives the slime
            // any status.
            for (float t = 0; t < 5f && slime.unitContext.parameter.badStatus == null; t += Player.FrameTime)
                session.PassTime(Player.FrameTime);
            Assert.Equal(BadStatus.Curse, slime.unitContext.parameter.badStatus.status);
            BattleUnit rudo = Unit("Rudo");
            session.Tap("thumbnail2");      // the leader's thumbnail: its skill, at once or after the move under way
            session.PassTime(1f);
            Assert.True(rudo.unitContext.parameter.skillCount < 2);
            session.Tap("AutoBattleButton");
            Assert.True(Battle.autoBattleEnabled);
            // Auto battle runs at time scale 1.5; FastButton then makes it 1.6 and PauseButton 0,
            // so Time.timeScale shows that each tap took effect.
            Assert.Equal(1.5f, Time.timeScale);
            // every gauge full: AUTO plays the ultra skills one at a time (two at once stopped each other for good)
            foreach (BattleUnit unit in Battle.players)
                unit.unitContext.parameter.ultraSkillPower = 1f;
            // The wait ends once inAnotherWorld is false and no player's esotericSkillCount is
            // still zero, or after 30 simulated seconds; the two asserts below tell which
            // condition held.
            for (float t = 0; t < 30f && (Battle.inAnotherWorld || Battle.players.Any(u => u.unitContext.parameter.esotericSkillCount == 0)); t += Player.FrameTime)
                session.PassTime(Player.FrameTime);
            Assert.False(Battle.inAnotherWorld);
            Assert.All(Battle.players, u => Assert.NotEqual(0, u.unitContext.parameter.esotericSkillCount));
            session.Tap("FastButton");
            Assert.Equal(1.6f, Time.timeScale);

            session.Tap("PauseButton");
            Assert.Equal(0f, Time.timeScale);
            session.Tap("RetireButton");
            Assert.Contains("\"Retire from this battle?\"", session.Screen);
            session.Tap("OKButton");
            session.Tap("OKButton");
            session.Tap("HomeButton");

            Assert.Contains("page main_scene/home_page", session.Screen);
            Assert.DoesNotContain("battle_page", session.Screen);
            // The result posted to the server carries "win":false, so a retired battle is reported
            // as lost.
            Assert.Contains("\"win\":false", session.LastBody("/battle/battle_result"));
        }
    }

    [Fact]
    public void AGiantBossLosesItsPartsAndFallsThenTheResultOpens()
    {
        using (var session = new PlayerSession())
        {
            foreach (string button in new[] { "LoginButton", "GoQuestButton", "City_4" })
                session.Tap(button);
            session.Wait(8f);   // the walk to the Slime Marsh
            session.Tap("SubQuestBase(Clone)0");
            session.Tap("FriendSelectBase(Clone)");
            session.Tap("StartButton");
            Assert.Contains("\"Chapter 3\"  (main_scene/conversation_page/StoryPanel/Chapter)", session.Screen);
            Assert.Contains("\"The Slime Marsh\"  (main_scene/conversation_page/StoryPanel/SubChapter)", session.Screen);
            Assert.Contains("\"Marsh Giant\"  (main_scene/conversation_page/StoryPanel/StoryTitle)", session.Screen);
            session.Wait(4f);
            // SkipButton ends the story; Battle is read straight after it, so the battle page is
            // already up at that point.
            session.Tap("SkipButton");
            BattleBoss boss = Battle.giantBoss;
            Assert.Equal(BattleType.Boss, Battle.battleType);
            var broken = new System.Collections.Generic.List<BattleUnitBase>();     // its armor breaks before it falls
            // OnStartBreak fires per part, and a break counts only while the body part is alive,
            // so broken holds the parts lost before the boss fell, not those that break once the
            // body is dead.
            foreach (var part in boss.parts)
                part.unitContext.OnStartBreak += unit => { if (boss.IsAlive(boss.bodyPart)) broken.Add(unit); };

            // The boss fight gets 120 simulated seconds instead of the default 60.
            PlayUntil(session, "quest_result_page", 120f);
            Assert.NotEmpty(broken);
            // Every entry of parts must end at exactly zero HP.
            Assert.All(boss.parts, p => Assert.Equal(0, p.unitContext.parameter.hp));
            Assert.Contains("\"win\":true", session.LastBody("/battle/battle_result"));
        }
    }

    [Fact]
    public void ThumbnailsAndHpBarsCountTheHpDownToWhatALossLeaves()
    {
        using (var session = ToBattle())
        {
            BattleUnit rudo = Unit("Rudo"), slime = Unit("Slime");
            // Both units get UnrivaledStatus so battle blows don't move their HP away from the
            // values UpdateHp sets below.
            rudo.gameObject.AddComponent<UnrivaledStatus>();
            slime.gameObject.AddComponent<UnrivaledStatus>();
            BattleThumbnail thumbnail = rudo.unitContext.thumbnail;
            HpBar bar = slime.GetComponentInChildren<HpBar>();
            // At the start the thumbnail shows Rudo's full 820 and the slime's bar is full.
            Assert.Equal("820", thumbnail.hpNum.text);
            Assert.Equal(1f, bar.slider.value);
            // 820 − 400 leaves 420, the value the thumbnail must end on.
            rudo.unitContext.UpdateHp(-400);
            // Integer division halves the slime's current HP rounding toward zero: 301 HP would
            // lose 150 and keep 151.
            slime.unitContext.UpdateHp(-slime.unitContext.parameter.hp / 2);
            session.PassTime(0.1f);
            // A tenth of a second in, both displays must sit strictly between start and end, so
            // they count down instead of jumping.
            Assert.InRange(int.Parse(thumbnail.hpNum.text), 421, 819);     // on their way down
            Assert.InRange(bar.slider.value, 0.51f, 0.99f);
            session.PassTime(1f);
            Assert.Equal("420", thumbnail.hpNum.text);
            // The bar ends at current over initial HP; 151 of 301 gives about 0.502, below the
            // 0.51 the midway check above demands.
            Assert.Equal((float)slime.unitContext.parameter.hp / slime.unitContext.initialParameter.hp, bar.slider.value);
        }
    }

    [Fact]
    public void DamageGrowsAgainstAWeakAttributeAndShrinksAgainstAStrongOne()
    {
        using (var session = ToBattle())
        {
            BattleUnit rudo = Unit("Rudo"), slime = Unit("Slime");
            // With no critical hits, the three calls below differ only by attribute and the random
            // part of the damage.
            rudo.unitContext.parameter.criticalProbability = 0f;
            // Fire beats Wind (the slime), Water does not
            float normal = slime.helper.CalculateDamage(rudo, 1f, UnitBattleAttribute.None).damage;
            DamageData weak = slime.helper.CalculateDamage(rudo, 1f, UnitBattleAttribute.Fire);
            DamageData strong = slime.helper.CalculateDamage(rudo, 1f, UnitBattleAttribute.Water);
            // textType marks the damage number: UpDamage for the favoured attribute, DownDamage
            // for the resisted one.
            Assert.Equal(DamageTextType.UpDamage, weak.textType);
            Assert.Equal(DamageTextType.DownDamage, strong.textType);
            // Each call rolls its own damage, so the ratios are checked as ranges rather than
            // exact values.
            Assert.InRange(weak.damage / normal, 1.3f, 1.7f);
            Assert.InRange(strong.damage / normal, 0.4f, 0.6f);
            // a skill blow (factor 4) on the knight (defence 260) is smaller than on the mage (defence 70);
            // the slime's own blows fall under the random floor that defence does not order
            Assert.True(Unit("Sera").helper.CalculateDamage(rudo, 4f, UnitBattleAttribute.None).damage
                < Unit("Cain").helper.CalculateDamage(rudo, 4f, UnitBattleAttribute.None).damage);
        }
    }

    [Fact]
    public void AnAttackRangeHitsEachOtherUnitOnceAndSearchesFindTheNearest()
    {
        using (var session = ToBattle())
        {
            BattleUnit rudo = Unit("Rudo"), cain = Unit("Cain"), slime = Unit("Slime");
            Assert.Same(rudo, slime.helper.SearchNearestInOthers());
            Assert.Same(slime, cain.helper.SearchNearestInOthers());

            // First takes Rudo's first range, inactive ones included (true); with its starting
            // target type it refuses Cain and accepts the slime.
            AttackRangeTrigger attack = rudo.GetComponentsInChildren<AttackRangeTrigger>(true).First();
            Assert.Same(rudo, attack.unit);
            Assert.False(attack.IsValid(cain));
            Assert.True(attack.IsValid(slime));
            // A second check on the same slime fails: once IsValid accepts a unit it refuses it
            // again until Clear forgets the hits.
            Assert.False(attack.IsValid(slime));
            attack.Clear();
            // After Clear, TargetType.Ours turns the range on Rudo's own side: Cain is now valid
            // and the slime is not.
            attack.targetType = AttackRangeTrigger.TargetType.Ours;
            Assert.True(attack.IsValid(cain));
            Assert.False(attack.IsValid(slime));
        }
    }

    [Fact]
    public void AnUltraSkillLaysItsFieldThatHurtsEveryoneUntilTheWaveEnds()
    {
        using (var session = ToBattle())
        {
            // The first wave is played out, and wave_interval is tapped a second after it shows.
            PlayUntil(session, "wave_interval(Clone)");
            session.PassTime(1f);
            session.Tap("wave_interval(Clone)");
            BattleUnit rudo = Unit("Rudo"), sera = Unit("Sera");
            // The gauge is refilled every frame until Rudo can use the ultra skill and enemies are
            // present again, for at most 10 simulated seconds.
            for (float t = 0; t < 10f && !(rudo.CanInvokeUltraSkill() && Battle.enemies.Count > 0); t += Player.FrameTime)
            {
                rudo.unitContext.parameter.ultraSkillPower = 1f;    // the gauge full
                Host.Step(Player.FrameTime);
            }
            Battle.enemies.First().unitContext.parameter.hp = 9000;     // the goblin outlasts the field's first blow
            // Dragging Rudo's thumbnail (thumbnail2) by 100 on y plays the ultra skill; the loop
            // after it steps until the stage field is a LavaField.
            session.Player.Drag("thumbnail2", 0, 100);
            for (float t = 0; t < 10f && !(Battle.stage.field is LavaField); t += Player.FrameTime)
                Host.Step(Player.FrameTime);
            BattleFieldComponent lava = Battle.stage.field;
            // Sera is not the caster, so a drop of at least 100 HP within 1.1 s shows the field
            // hurting units other than Rudo.
            int hp = sera.unitContext.parameter.hp;
            session.PassTime(1.1f);
            Assert.True(sera.unitContext.parameter.hp <= hp - 100);

            PlayUntil(session, "quest_result_page");
            // By the result page the field component is disabled.
            Assert.False(lava.enabled);
        }
    }

    [Fact]
    public void PoisonHurtsEverySecondUntilItWearsOffAndFullResistanceKeepsItOff()
    {
        using (var session = ToBattle())
        {
            PlayUntil(session, "wave_interval(Clone)");
            foreach (BattleUnit unit in Battle.players.Where(u => u.unitContext.parameter.badStatus != null))
                unit.unitContext.parameter.badStatus.ForceFinish();     // a status from the wave waits for the next one
            BattleUnit rudo = Unit("Rudo"), cain = Unit("Cain");
            int hp = rudo.unitContext.parameter.hp;
            // The status is laid directly by name, with no attack range or roll involved.
            rudo.helper.DealBadStatus(BadStatus.Poison);
            // 2% of 820 is 16.4, taken as 16 a tick; 3.5 s cover three ticks, 48 HP, and the extra
            // half second keeps the third tick clear of the boundary.
            session.PassTime(3.5f);
            Assert.Equal(hp - 3 * 16, rudo.unitContext.parameter.hp);    // 2% of 820 a second
            session.PassTime(7f);
            // Ten and a half seconds after it was laid, the poison has worn off and the slot is
            // empty again.
            Assert.Null(rudo.unitContext.parameter.badStatus);

            // Rudo's first range is reused as a poison bite with a certain hit, so resistance
            // alone decides the two outcomes below.
            AttackRangeTrigger bite = Unit("Rudo").GetComponentsInChildren<AttackRangeTrigger>(true).First();
            bite.badStatus = BadStatus.Poison;
            bite.badStatusProbability = 1f;
            cain.unitContext.parameter.resistances[(int)BadStatus.Poison] = (ResistanceLevel)7;
            cain.helper.DealBadStatus(bite);
            Assert.Null(cain.unitContext.parameter.badStatus);
            cain.unitContext.parameter.resistances[(int)BadStatus.Poison] = ResistanceLevel.None;
            cain.helper.DealBadStatus(bite);
            Assert.Equal(BadStatus.Poison, cain.unitContext.parameter.badStatus.status);

            // the units carry the other statuses in their ranges: each takes hold and wears off
            foreach (var (carrier, status, target) in new[] { ("Sera", BadStatus.Petrifaction, "Lina"), ("Lina", BadStatus.Blindness, "Rudo"),
                ("Lina", BadStatus.Curse, "Rudo"), ("Cain", BadStatus.Silence, "Rudo"), ("Sera", BadStatus.Paralysis, "Rudo") })
            {
                AttackRangeTrigger range = Unit(carrier).GetComponentsInChildren<AttackRangeTrigger>(true).First(r => r.badStatus == status);
                range.badStatusProbability = 1f;
                BattleUnit unit = Unit(target);
                unit.helper.DealBadStatus(range);
                Assert.Equal(status, unit.unitContext.parameter.badStatus.status);
                session.PassTime(10.5f);
                Assert.Null(unit.unitContext.parameter.badStatus);
            }
        }
    }
}
