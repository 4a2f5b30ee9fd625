// Each test builds TestAI with the start's own code and runs the engine's loop for the game time it
// needs. The draws are random, so the tests check what holds whatever they are.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    static GameTests() => Scenes.Register();

    private readonly Layer layer;
    private readonly List<Tile> tiles;

    /// <summary>
    /// xUnit makes a new instance for each test, so each starts from a freshly loaded TestAI; the
    /// one step runs its Awake and Start before the board is looked up.
    /// </summary>
    public GameTests()
    {
        SceneManager.LoadScene("TestAI");
        Engine.Run(0.02f);
        layer = GameObject.Find("Layers").GetComponent<Layer>();
        // Child order keeps each layer's 400 tiles together, the top layer first, as the board
        // test checks.
        tiles = layer.transform.Cast<Transform>().Select(t => t.GetComponent<Tile>()).ToList();
    }

    private static Transform Find(string name) => GameObject.Find(name).transform;

    private static HornetMov[] Hornets() => Object.FindObjectsOfType<HornetMov>();

    private static Queen Queen(string tag) => Object.FindObjectsOfType<Queen>().FirstOrDefault(q => q.tag == tag);

    /// <summary>
    /// Decaying and dead tiles both count.
    /// </summary>
    private static bool Infected(Tile tile) => !tile.isHealed() || !tile.gameObject.activeSelf;

    // Runs until a hornet sits on a tile of the top layer, and gives both.
    private (HornetMov, Tile) HornetOnTile()
    {
        for (int step = 0; step < 2000; step++)
        {
            Engine.Run(0.02f);
            foreach (HornetMov hornet in Hornets())
                if (tiles.Take(400).FirstOrDefault(t => t.transform.position == hornet.transform.position) is Tile tile)
                    return (hornet, tile);
        }
        throw new Xunit.Sdk.XunitException("no hornet reached a tile");
    }

    [Fact]
    public void BoardHasThreeLayersOfHexagonTiles()
    {
        Assert.Equal(1200, tiles.Count);
        for (int l = 0; l < 3; l++)
        {
            Assert.Equal("Tile(0, 0)", tiles[400 * l].gameObject.name);
            Assert.Equal(new Vector3(-10, -5 * l, -10), tiles[400 * l].transform.position);
            // Index 23 is column 3 of row 1: x = -10 + 3 + 0.5 and z = -10 + 0.88 put odd rows
            // half a tile over and rows 0.88 apart, each layer 5 lower.
            Assert.Equal("Tile(3, 1)", tiles[400 * l + 23].gameObject.name);
            Assert.Equal(new Vector3(-6.5f, -5 * l, 0.88f - 10), tiles[400 * l + 23].transform.position);
        }
    }

    [Fact]
    public void WavesComeFromTheRingInGroupsOfTwo()
    {
        // Four seconds is 200 steps; the first hornet must be 16 from the centre, the second
        // exactly one unit further along x.
        Engine.Run(4);
        HornetMov[] group = Hornets();
        Assert.Equal(2, group.Length);
        Vector3 first = group[0].transform.position;
        Assert.Equal(16, Mathf.Sqrt(first.x * first.x + first.z * first.z), 3);
        Assert.Equal(first + Vector3.right, group[1].transform.position);
        Engine.Run(4);
        Assert.Equal(4, Hornets().Length);
    }

    [Fact]
    public void HornetInfectsItsTileThreeSecondsAfterReachingIt()
    {
        var (_, tile) = HornetOnTile();
        // 145 steps, then 10 more, so the infection must land between 2.9 and 3.1 s after arrival.
        Engine.Run(2.9f);
        Assert.True(tile.isHealed());
        Engine.Run(0.2f);
        Assert.False(tile.isHealed());
    }

    [Fact]
    public void PlayersChaseAndKillHornetsAndAllLeaveWhileALayerRises()
    {
        Transform player1 = Find("Player1"), player2 = Find("Player2");
        // Player2 stands far off, so that its weapon does not kill the hornet in the first part.
        player2.position = new Vector3(0, 0, 30);
        var (hornet, tile) = HornetOnTile();
        // Twice the 0.5 gap is 1, under the sizes 1 + 0.5, so the tool's box overlaps the hornet's
        // for the 0.1 s.
        player1.position = hornet.transform.position + new Vector3(0.5f, 0, 0.3f);
        Engine.Run(0.1f);
        player1.position = new Vector3(-3, 0, 20);
        Vector3 reached = hornet.transform.position;
        Engine.Run(4);
        Assert.True(tile.isHealed());
        Assert.True(hornet.gameObject);
        // The tile stayed healed, and the hornet lives but ended further from the tile than where
        // it had reached.
        Assert.True((hornet.transform.position - tile.transform.position).magnitude > (reached - tile.transform.position).magnitude);

        // The weapon's box is 2 wide, so 1 < 2 + 0.5 overlaps as well.
        player2.position = hornet.transform.position + new Vector3(0.5f, 0, 0.3f);
        Engine.Run(0.1f);
        Assert.False(hornet.gameObject);

        Engine.Run(2);
        HornetMov[] before = Hornets();
        Assert.NotEmpty(before);
        // 280 of a layer's 400 tiles is seventy percent; within 25 s every hornet that existed
        // before is gone.
        Layer.deathTotal = 280;
        Engine.Run(25);
        Assert.All(before, h => Assert.False(h.gameObject));
    }

    [Fact]
    public void InfectionSpreadsToNeighboursOnTheLayer()
    {
        // Index 210 is row 10, column 10, the middle of the top layer, away from every edge.
        Tile infected = tiles[210];
        layer.StartInfection(infected.gameObject, true);
        Engine.Run(6.5f);
        List<Tile> neighbours = layer.FindNeighbourPositions(infected.gameObject).Select(p => layer.findTile(p).GetComponent<Tile>()).ToList();
        Assert.All(neighbours, n => Assert.Contains(n, tiles.Take(400)));
        // After 6.5 s between two and six neighbours are infected, and no tile below the top
        // layer.
        Assert.InRange(neighbours.Count(Infected), 2, 6);
        Assert.All(tiles.Skip(400), t => Assert.True(t.isHealed()));
    }

    [Fact]
    public void InfectedTileDarkensShrinksAndDiesInAboutSixSeconds()
    {
        Tile tile = tiles[100];
        tile.setInfection();
        Engine.Run(1);
        // After 1 s the comb has shrunk and darkened from the (1, 0.75, 0.1) that the scene gives
        // it.
        Assert.InRange(tile.innerComb.transform.localScale.x, 0.5f, 0.95f);
        Color colour = tile.innerComb.GetComponent<Renderer>().material.color;
        Assert.True(colour.r < 1 && colour.g < 0.75f);
        Engine.Run(4.5f);
        Assert.True(tile.gameObject.activeSelf);
        Engine.Run(0.5f);
        Assert.False(tile.gameObject.activeSelf);
        // Exactly one death, so the count must not carry over other tests' writes.
        Assert.Equal(1, Layer.deathTotal);
    }

    [Fact]
    public void ToolRepairsATileAndItGoesBackToThePool()
    {
        GameObject tile = layer.GetRandomTile();
        tile.GetComponent<Tile>().setInfection();
        Engine.Run(1);
        Find("Player1").position = tile.transform.position;
        Engine.Run(0.5f);
        Assert.True(tile.GetComponent<Tile>().isHealed());
        var pool = new List<GameObject>();
        // Draws until the pool gives nothing, emptying it and collecting all it held.
        for (GameObject drawn; drawn = layer.GetRandomTile();) pool.Add(drawn);
        Assert.Contains(tile, pool);
    }

    [Fact]
    public void LayersRiseAtSeventyPercentDeadAndBringTheQueenThenTheBoss()
    {
        // 279 dead does not bring the queen; 280 does.
        Layer.deathTotal = 279;
        Engine.Run(0.1f);
        Assert.Null(Queen("queen"));
        Layer.deathTotal = 280;
        Engine.Run(10);
        Assert.All(tiles.Take(400), t => Assert.False(t.gameObject.activeSelf));
        // After 10 s the top layer is gone, the second has risen from -5 to 0, and the queen is at
        // -6.
        Assert.All(tiles.Skip(400).Take(400), t => Assert.Equal(0, t.transform.position.y));
        Assert.Equal(-6, Queen("queen").transform.position.y);
        Assert.Null(Queen("queenWasp"));

        Layer.deathTotal = 280;
        Engine.Run(9.8f);
        // A second 280 raises the third layer; the queen is at 2 by 9.8 s, the boss only within
        // 0.4 s more.
        Assert.Equal(2, Queen("queen").transform.position.y, 3);
        Assert.All(tiles.Skip(800), t => Assert.Equal(0, t.transform.position.y));
        Assert.Null(Queen("queenWasp"));
        Engine.Run(0.4f);
        Assert.NotNull(Queen("queenWasp"));
    }

    [Fact]
    public void BossInfectsTheTilesItTouches()
    {
        Tile under = tiles[210], away = tiles[215];
        // The prefab is out of the scene, so this copy is the live boss. Twice the 1.1 gap, 2.2,
        // is under 2.4 + 0.2, so it touches tile 210; tile 215 is five columns off, and 10 exceeds
        // 1 + 1.
        Object.Instantiate(layer.boss, under.transform.position + Vector3.up * 1.1f, Quaternion.identity);
        Engine.Run(0.1f);
        Assert.False(under.isHealed());
        Assert.True(away.isHealed());
    }

    [Fact]
    public void QueenWithNoTileUnderHerFallsIntoTheLavaAndTheGameIsLost()
    {
        Layer.deathTotal = 280;
        Engine.Run(2);
        Assert.Equal(-6, Queen("queen").transform.position.y);
        // With every tile off nothing holds her up, and within 2 s the scene is Losing.
        tiles.ForEach(t => t.gameObject.SetActive(false));
        Engine.Run(2);
        Assert.Equal("Losing", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void KeysMovePlayersUpToTheBoardsEdge()
    {
        Transform player1 = Find("Player1"), player2 = Find("Player2");
        // Opposite keys for the same time bring each player back exactly to its start.
        Engine.Run(1, KeyCode.W, KeyCode.D);
        Assert.True(player1.position.x > -3 && player1.position.z > 0);
        Engine.Run(1, KeyCode.S, KeyCode.A);
        Assert.Equal(new Vector3(-3, 0, 0), player1.position);
        Engine.Run(1, KeyCode.UpArrow, KeyCode.LeftArrow);
        Assert.True(player2.position.x < 3 && player2.position.z > 0);
        Engine.Run(1, KeyCode.DownArrow, KeyCode.RightArrow);
        Assert.Equal(new Vector3(3, 0, 0), player2.position);

        Engine.Run(10, KeyCode.W, KeyCode.D, KeyCode.DownArrow, KeyCode.LeftArrow);
        Assert.InRange(player1.position.x, 10, 10.1f);
        Assert.InRange(player1.position.z, 8.1f, 8.2f);
        Assert.InRange(player2.position.x, -10.6f, -10.5f);
        Assert.InRange(player2.position.z, -11.1f, -11);
    }

    [Fact]
    public void TimerBarShrinksAndTheGameIsWonAfterAbout200Seconds()
    {
        // No waves, so that no layer change brings the queen.
        GameObject.Find("GameManager").SetActive(false);
        // Half the bar after 100 s puts the end near 200 s: not reached at 195, reached by 205.
        Engine.Run(100);
        Assert.Equal(0.5f, Find("TimerBar").localScale.x, 2);
        Engine.Run(95);
        Assert.Equal("TestAI", SceneManager.GetActiveScene().name);
        Engine.Run(10);
        Assert.Equal("Winning", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ScreensRestartTheGameOrLoadTheLayerScene()
    {
        Engine.Run(1, KeyCode.W);
        Transform player1 = Find("Player1");
        // R rebuilds the scene, so the old Player1 is destroyed and a new one stands at the start;
        // M loads TestLayers, whose only script is its ScreenManager.
        Engine.Run(0.1f, KeyCode.R);
        Assert.False(player1.gameObject);
        Assert.Equal(new Vector3(-3, 0, 0), Find("Player1").position);
        Engine.Run(0.1f, KeyCode.M);
        Assert.Equal("TestLayers", SceneManager.GetActiveScene().name);
        Object.FindObjectsOfType<ScreenManager>().Single().OnButtonClick();
        Engine.Run(0.1f);
        Assert.Equal("TestAI", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LastTileOfThePoolCanBeDrawnAnEmptyPoolSendsHornetsOffAndATileUnderRepairIgnoresInfection()
    {
        while (layer.GetRandomTile()) { }
        var drawnFirst = new HashSet<GameObject>();
        for (int i = 0; i < 40; i++)
        {
            // Each round returns tiles 0 and 1 and draws both, emptying the pool again; both must
            // turn up as the first draw.
            layer.healTile(tiles[0].gameObject);
            layer.healTile(tiles[1].gameObject);
            drawnFirst.Add(layer.GetRandomTile());
            layer.GetRandomTile();
        }
        Assert.Equal(2, drawnFirst.Count);

        // With the pool empty, a new hornet heads off and is destroyed at the ring, and no script
        // throws. The players stand off the board, so that neither turns it.
        Find("Player1").position = Find("Player2").position = new Vector3(0, 0, 40);
        // The engine prints a script's exception to the console, so the log is searched for one.
        TextWriter stdout = Console.Out, log = new StringWriter();
        Console.SetOut(log);
        GameObject hornet = Object.Instantiate(GameObject.Find("GameManager").GetComponent<waveGenerator>().hornet, Vector3.zero, Quaternion.identity);
        // Steps until the hornet is destroyed or stands still for a step; was starts at one, off
        // the spawn at zero, so the first check passes.
        for (Vector3 was = Vector3.one; hornet && hornet.transform.position != was; Engine.Run(0.02f))
            was = hornet.transform.position;
        Console.SetOut(stdout);
        Assert.False(hornet);
        Assert.DoesNotContain("Exception", log.ToString());

        Tile tile = tiles[210];
        Find("Player1").position = tile.transform.position;
        // With Player1's tool on the tile, the infection is refused and the tile stays healed.
        Engine.Run(0.1f);
        tile.setInfection();
        Assert.True(tile.isHealed());
    }
}
