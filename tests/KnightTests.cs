/*
 * Checks the computer knights and combat: roaming, farming and chasing over simulated seconds,
 * what a spear kill does to victim, killer and pool, how spear size and speed grow, and
 * AIManager's nearest-knight and nearest-piece queries. Pierce sets a spear through a victim at a
 * spot clear of other knights and pieces, so one frame decides each kill. The AIManager tests
 * write straight into its locations list and rely on AIManager.knights and GameManager.knights
 * sharing an order.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The computer knights, combat, spear growth, and AIManager's choices.</summary>
public class KnightTests
{
    [Fact]
    public void ComputerKnightsRoamChaseAndFarmInsideTheArena()
    {
        Game game = new Game();
        Vector3[] start = game.gm.knights.Select(k => k.transform.position).ToArray();
        bool farmed = false;
        // Farming need only be seen in one of the ten one-second steps, while at the end every
        // knight must be within ±50 and more than 30 of the 40 must have moved over 5 units.
        for (int second = 0; second < 10; second++)
        {
            game.Run("wait 1");
            farmed |= game.gm.knights.Any(k => k.GetComponent<Brain>().state == Brain.AIState.Farming);
        }
        Assert.True(farmed);
        Assert.All(game.gm.knights, k => Assert.InRange(k.transform.position.x, -50f, 50f));
        Assert.All(game.gm.knights, k => Assert.InRange(k.transform.position.y, -50f, 50f));
        Assert.True(Enumerable.Range(0, 40).Count(i => Vector2.Distance(start[i], game.gm.knights[i].transform.position) > 5f) > 30);
        Assert.Equal(0, EngineHost.errors);

        game.Play();
        // A knight with spear size 1 is put 8 units right of the player; after a second it must
        // target the player and face within about 45 degrees of it, the bound a dot product above
        // 0.7 sets, and boost within the next 3 seconds.
        Knight hunter = game.gm.knights.Select(k => k.GetComponent<Knight>()).First(k => !k.isDead && k.spearSize == 1f);
        hunter.transform.position = game.player.transform.position + new Vector3(8f, 0f, 0f);
        game.Run("wait 1");
        Assert.Equal(Brain.AIState.Targetting, hunter.GetComponent<Brain>().state);
        Vector2 heading = hunter.body.rotation * Vector2.left;
        Assert.True(Vector2.Dot(heading, ((Vector2)(game.player.transform.position - hunter.transform.position)).normalized) > 0.7f);
        bool boosted = hunter.boosting;
        for (int i = 0; i < 30 && !boosted; i++)
        {
            game.Run("wait 0.1");
            boosted = hunter.boosting;
        }
        Assert.True(boosted);
    }

    [Fact]
    public void ASpearKillsTheKnightItHitsWhichBreaksIntoPiecesAndComesBackElsewhere()
    {
        Game game = new Game().Run("wait 0.5");
        Knight victim = game.knight(1), killer = game.knight(0);
        float victimSize = victim.spearSize, killerSize = killer.spearSize;
        int killerScore = killer.score, pieces = PoolManager.Instance.activeList.Count;
        game.Pierce(victim, killer);
        Assert.True(victim.isDead);
        Assert.False(victim.spear.gameObject.activeSelf);
        // The victim drops (int)spearSize + 1 pieces in its colour, 2 for size 1, and the killer
        // gains 50 points per unit of the victim's size, without changing playerKillCount.
        Assert.Equal(pieces + (int)victimSize + 1, PoolManager.Instance.activeList.Count);
        Assert.Equal(victim.knightColor, PoolManager.Instance.activeList.Last().GetComponent<SpriteRenderer>().color);
        Assert.True(killer.spearSize > killerSize);
        Assert.Equal(killerScore + (int)(victimSize * 50), killer.score);
        Assert.Equal(0, game.gm.playerKillCount);

        Vector3 deathPlace = victim.transform.position;
        // Two seconds later the victim is alive again with its spear, somewhere else.
        game.Run("wait 2");
        Assert.True(victim.gameObject.activeSelf);
        Assert.False(victim.isDead);
        Assert.True(victim.spear.gameObject.activeSelf);
        Assert.NotEqual(deathPlace, victim.transform.position);
    }

    [Fact]
    public void AKillWithTheBoostPiecesPoolUsedUpStillKillsAndGrowsTheKiller()
    {
        Game game = new Game().Run("wait 0.5");
        // Spawning far away until Spawn returns null drains the pool, so the kill must still grow
        // the killer with nothing to drop, with no engine errors or printed exceptions.
        while (PoolManager.Instance.Spawn("BoostPiece", new Vector3(1000f, 1000f, 0f), Quaternion.identity) != null)
        {
        }
        Knight victim = game.knight(1), killer = game.knight(0);
        float victimSize = victim.spearSize, killerSize = killer.spearSize;
        int killerScore = killer.score;
        game.Pierce(victim, killer);
        Assert.True(victim.isDead);
        Assert.True(killer.spearSize > killerSize);
        Assert.Equal(killerScore + (int)(victimSize * 50), killer.score);
        Assert.Equal(0, EngineHost.errors);
        Assert.False(game.Printed("Exception"));
    }

    [Fact]
    public void SpearsGrowByAQuarterThenAnEighthUpToTheMaximumAndOnlyThePlayerCountsKills()
    {
        Game game = new Game().Play();
        Knight knight = game.knight(0);
        // Growth slows with size: a gain of 3 takes size 1 to 1.6 but size 4 only to 4.35, scaling
        // the spear's x too, and 7.9 stops at the cap of 8.
        knight.spearSize = 1f;
        knight.gainScore(3f, false);
        Assert.Equal(1.6f, knight.spearSize, 4);
        knight.spearSize = 4f;
        knight.gainScore(3f, false);
        Assert.Equal(4.35f, knight.spearSize, 4);
        Assert.Equal(4.35f, knight.spear.localScale.x, 4);
        knight.spearSize = 7.9f;
        knight.gainScore(9f, false);
        Assert.Equal(8f, knight.spearSize);
        knight.transform.position = new Vector3(200f, 200f, 0f);
        knight.boostPoint = 10f;
        // After a 0.1 s boost far from others the knight is back at base speed, which is 5 minus a
        // third of the size above 1, so 5 - 7/3 at size 8.
        knight.AiBoost(0.1f);
        game.Run("wait 0.2");
        Assert.Equal(5f - 7f / 3f, knight.moveSpeed, 3);
        Assert.Equal(0, game.gm.playerKillCount);

        // Only the call with false counts a kill: the true one leaves playerKillCount at 0, the
        // false one makes it 1 and saves kill progress, for 100 points in total.
        game.player.gainScore(1f, true);
        Assert.Equal(0, game.gm.playerKillCount);
        game.player.gainScore(1f, false);
        Assert.Equal(1, game.gm.playerKillCount);
        Assert.Equal(1, PlayerPrefs.GetInt("KillProgressCount"));
        Assert.Equal(100, game.gm.playerScore);
    }

    [Fact]
    public void TheNearestKnightSkipsTheAskerAndInactiveAndDeadKnights()
    {
        Game game = new Game();
        AIManager ai = AIManager.Instance;
        GameObject asker = game.gm.knights[0];
        for (int i = 0; i < ai.knights.Count; i++)
        {
            // Other knights sit 100 + i units away, so knight 1 is nearest once the asker's own
            // entry at distance 0 is skipped; dead and then inactive knights are passed over, and
            // null comes when all are dead.
            ai.locations[i] = asker.transform.position + new Vector3(100f + i, 0f, 0f);
        }
        ai.locations[0] = asker.transform.position;
        Assert.Same(ai.knights[1], ai.requestClosestKnight(asker));
        game.knight(1).isDead = true;
        Assert.Same(ai.knights[2], ai.requestClosestKnight(asker));
        game.gm.knights[2].SetActive(false);
        Assert.Same(ai.knights[3], ai.requestClosestKnight(asker));
        foreach (Knight knight in game.gm.knights.Select(k => k.GetComponent<Knight>()))
        {
            knight.isDead = true;
        }
        Assert.Null(ai.requestClosestKnight(asker));
    }

    [Fact]
    public void TheNearestPieceIsTheClosestActiveOneOrNone()
    {
        Game game = new Game();
        GameObject asker = game.gm.knights[0];
        foreach (Transform piece in PoolManager.Instance.activeList)
        {
            piece.position = asker.transform.position + new Vector3(20f, 0f, 0f);
        }
        Transform near = PoolManager.Instance.activeList[5];
        // Every piece is 20 units off except piece 5 at 2; once it is deactivated another is
        // returned, and with all despawned the query gives null.
        near.position = asker.transform.position + new Vector3(0f, 2f, 0f);
        Assert.Same(near, AIManager.Instance.requestClosestBoostPiece(asker));
        near.gameObject.SetActive(false);
        Assert.NotSame(near, AIManager.Instance.requestClosestBoostPiece(asker));
        // A copy is iterated because Despawn removes each piece from activeList.
        foreach (Transform piece in PoolManager.Instance.activeList.ToArray())
        {
            PoolManager.Instance.Despawn(piece.gameObject);
        }
        Assert.Null(AIManager.Instance.requestClosestBoostPiece(asker));
    }
}
