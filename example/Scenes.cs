// The host's part: the engine's scene files are not part of the source, so the scenes are composed
// here in code. Every scene but TestAI holds only a ScreenManager, in place of the end screens' button.
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        Engine.AddScene("TestAI", TestAI);
        foreach (string name in new[] { "TestLayers", "Winning", "Losing" })
            Engine.AddScene(name, () => new GameObject("ScreenManager").AddComponent<ScreenManager>());
    }

    private static void TestAI()
    {
        // The inner comb's honey colour is a blank placeholder for the art.
        GameObject tile = Box("Tile", "tile", new Vector3(1, 0.2f, 1));
        var innerComb = new GameObject("InnerComb");
        innerComb.transform.SetParent(tile.transform);
        innerComb.AddComponent<Renderer>().material.color = new Color(1, 0.75f, 0.1f);
        tile.AddComponent<Tile>().innerComb = innerComb;

        GameObject hornet = Box("Hornet", "Untagged", Vector3.one * 0.5f, true);
        hornet.AddComponent<HornetMov>().speed = 2;
        // Tall enough to touch the tiles at y = 0 from y = -6 and from y = 2.
        GameObject queen = Box("Queen", "queen", new Vector3(1, 12.5f, 1), true);
        queen.AddComponent<Queen>().speed = 1;
        GameObject boss = Box("Boss", "queenWasp", new Vector3(1, 2.4f, 1), true);
        boss.AddComponent<Queen>().speed = 2;

        Layer layer = new GameObject("Layers").AddComponent<Layer>();
        layer.gridX = 20;
        layer.gridY = 20;
        layer.layerNumber = 3;
        layer.tile = Engine.Prefab(tile);
        layer.queen = Engine.Prefab(queen);
        layer.boss = Engine.Prefab(boss);

        waveGenerator waves = new GameObject("GameManager").AddComponent<waveGenerator>();
        waves.hornet = Engine.Prefab(hornet);
        waves.queen = queen;

        Player("Player1", "player1", new Vector3(-3, 0, 0), "RepairTool", "tool", Vector3.one).AddComponent<RepairTool>();
        // The weapon reaches further than the player, so that a hornet it meets is destroyed.
        Player("Player2", "player2", new Vector3(3, 0, 0), "Weapon", "weapon", new Vector3(2, 1, 2));

        Box("Lava", "lava", new Vector3(100, 1, 100)).transform.position = new Vector3(0, -20, 0);

        Timer timer = new GameObject("Timer").AddComponent<Timer>();
        timer.timerBar = new GameObject("TimerBar");
        timer.timerBar.transform.SetParent(timer.transform);

        new GameObject("ScreenManager").AddComponent<ScreenManager>();
    }

    // A player with PlayerMov, and its child with a collider that goes where the player goes.
    private static GameObject Player(string name, string tag, Vector3 start, string child, string childTag, Vector3 childSize)
    {
        GameObject player = Box(name, tag, Vector3.one, true);
        PlayerMov mov = player.AddComponent<PlayerMov>();
        mov.speed = 5;
        mov.width = 20;
        mov.height = 20;
        GameObject held = Box(child, childTag, childSize);
        held.transform.SetParent(player.transform);
        player.transform.position = start;
        return held;
    }

    private static GameObject Box(string name, string tag, Vector3 size, bool moves = false)
    {
        var box = new GameObject(name) { tag = tag };
        box.AddComponent<Collider>().size = size;
        if (moves) box.AddComponent<Rigidbody>();
        return box;
    }
}
