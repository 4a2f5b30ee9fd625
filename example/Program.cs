// Loads TestAI and plays it from standard input: "KEY ... SECONDS" holds the keys for that much game
// time, "click" presses the end screen's button; a status line follows each.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Program
{
    public static void Main()
    {
        // Registration comes first: loading looks the scene's name up in the engine's table, and
        // an unknown name throws.
        Scenes.Register();
        SceneManager.LoadScene("TestAI");
        // Zero seconds is zero steps, so this only builds TestAI; its scripts wake at the first
        // step of a later command.
        Engine.Run(0);
        for (string line; (line = Console.ReadLine()) != null;)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Only a lone click matches; "click 1" goes on to the other branches and is skipped,
            // since click names no key.
            if (words.SequenceEqual(new[] { "click" }))
            {
                Object.FindObjectsOfType<ScreenManager>().First().OnButtonClick();
                // A scene the click asks for is built as this run begins, and the one step wakes
                // it before the status line.
                Engine.Run(Time.deltaTime);
            }
            else if (words.Length == 0 || !float.TryParse(words[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
            {
                // The last word is the seconds, read with a dot in any culture: "W D 1.5" holds W
                // and D for 1.5 s.
                Console.WriteLine($"skipped \"{line}\": no number of seconds at the end");
                continue;
            }
            else if (words[..^1].FirstOrDefault(w => !Enum.IsDefined(typeof(KeyCode), w)) is string word)
            {
                // Key names must match exactly, case included, so "w 1" is skipped.
                Console.WriteLine($"skipped \"{line}\": no key is named {word}");
                continue;
            }
            else
                Engine.Run(seconds, words[..^1].Select(Enum.Parse<KeyCode>).ToArray());
            // A bare "2" holds no keys for 2 / 0.02 = 100 steps; skipped lines print nothing here.
            Console.WriteLine(Status());
        }
    }

    // Game time, scene, players, hornets, each layer's tiles, and the queen and boss while they exist.
    public static string Status()
    {
        var status = new StringBuilder($"t={Time.time:F2} scene={SceneManager.GetActiveScene().name}");
        foreach (PlayerMov player in Object.FindObjectsOfType<PlayerMov>())
            status.Append($" {player.gameObject.name} x={player.transform.position.x:F1} z={player.transform.position.z:F1}");
        status.Append($" hornets={Object.FindObjectsOfType<HornetMov>().Length}");
        GameObject layers = GameObject.Find("Layers");
        if (layers)
        {
            Layer layer = layers.GetComponent<Layer>();
            // Tiles are sliced in child order, layer after layer: on a 20 by 20 grid, layer 1 is
            // children 400 to 799.
            Tile[] tiles = layers.transform.Cast<Transform>().Select(t => t.GetComponent<Tile>()).ToArray();
            int perLayer = (int)(layer.gridX * layer.gridY);
            for (int l = 0; l < layer.layerNumber; l++)
            {
                var inLayer = tiles.Skip(l * perLayer).Take(perLayer).ToList();
                // An inactive tile counts as dead, an active one not healed as decaying.
                int dead = inLayer.Count(t => !t.gameObject.activeSelf), decaying = inLayer.Count(t => t.gameObject.activeSelf && !t.isHealed());
                status.Append($" layer{l}: {inLayer.Count - dead - decaying} healthy {decaying} decaying {dead} dead");
            }
        }
        foreach (Queen queen in Object.FindObjectsOfType<Queen>())
            status.Append($" {(queen.tag == "queen" ? "queen" : "boss")} at {queen.transform.position}");
        return status.ToString();
    }
}
