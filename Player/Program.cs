// The start: plays the engine host's part. It builds the scenes in code (Scenes.cs), runs the frame
// loop and takes a player's commands, one a line, from stdin.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    public static void Main(string[] args)
    {
        string server = "http://127.0.0.1:5080";
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".player-data");
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--server")
                server = args[i + 1];
            else if (args[i] == "--data")
                data = args[i + 1];
        }

        Player.Start(server, data);
        string line;
        while ((line = Console.ReadLine()) != null && Player.Command(line))
        {
        }
    }
}

public static class Player
{
    /// <summary>
    /// A fresh start of the game: its folder and version, the three scenes, then MainScene.
    /// </summary>
    public static void Start(string server, string dataFolder)
    {
        Engine.Reset();
        Application.persistentDataPath = dataFolder;
        Application.version = "1.4";
        Scenes.server = server.TrimEnd('/');
        SceneManager.Register("MainScene", Scenes.MainScene);
        SceneManager.Register("PlayScene", Scenes.PlayScene);
        SceneManager.Register("YourChoice", Scenes.YourChoice);
        SceneManager.LoadScene("MainScene");
    }

    /// <summary>
    /// Does what one command says; false once the game has quit.
    /// </summary>
    public static bool Command(string line)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string argument = words.Length > 1 ? words[1] : null;
        switch (words.FirstOrDefault())
        {
            case "wait":
                for (int frames = (int)Math.Round(double.Parse(argument, CultureInfo.InvariantCulture) * 60); frames > 0 && !Engine.quitRequested; frames--)
                    Engine.Frame();
                return !Engine.quitRequested;
            case "key":
                Input.TapKey(Enum.Parse<KeyCode>(argument));
                break;
            case "tap":
                Input.Touch(true, new Vector3(Screen.width / 2, 960, 0));
                Input.Touch(false, new Vector3(Screen.width / 2, 960, 0));
                break;
            case "swipe":
                float share = words.Length > 2 ? float.Parse(words[2], CultureInfo.InvariantCulture) : 0.6f;
                Swipe(argument == "left" ? -share : share);
                return !Engine.quitRequested;
            case "click":
                Click(argument, words.Length > 2 ? words[2] : null);
                break;
            case "type":
                GameObject.Find(argument).GetComponent<InputField>().text = words.Length > 2 ? words[2] : "";
                break;
            case "show":
                Show();
                break;
            case "quit":
                return false;
            default:
                Engine.Out.WriteLine("commands: wait S, key NAME, tap, swipe left|right [SHARE], click TYPE.METHOD [ARG], type NAME TEXT, show, quit");
                return true;
        }
        Engine.Frame();
        return !Engine.quitRequested;
    }

    /// <summary>
    /// Drags from the middle of the screen across share of its width over four frames, then lifts.
    /// </summary>
    private static void Swipe(float share)
    {
        for (int step = 0; step <= 5 && !Engine.quitRequested; step++)
        {
            Input.Touch(step < 5, new Vector3(Screen.width / 2 + share * Screen.width * Math.Min(step, 4) / 4, 960, 0));
            Engine.Frame();
        }
    }

    /// <summary>
    /// A button press: METHOD on the scene's TYPE component, with ARG as the parameter's type.
    /// </summary>
    private static void Click(string target, string argument)
    {
        string[] parts = target.Split('.');
        MonoBehaviour component = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(b => b.GetType().Name == parts[0]);
        MethodInfo method = component?.GetType().GetMethods().FirstOrDefault(m => m.Name == parts[1] && m.GetParameters().Length == (argument == null ? 0 : 1));
        if (method == null)
        {
            Engine.Out.WriteLine("no button " + target);
            return;
        }
        object[] parameters = argument == null ? null : new[] { Argument(method.GetParameters()[0].ParameterType, argument) };
        try
        {
            method.Invoke(component, parameters);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
    }

    private static object Argument(Type type, string text)
    {
        if (type == typeof(GameObject))
            return GameObject.Find(text);
        if (type == typeof(string))
            return text;
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The screen: the scene's name, each Animator's state, each active object's Text and
    /// CanvasGroup alpha.
    /// </summary>
    private static void Show()
    {
        Engine.Out.WriteLine("scene " + SceneManager.GetActiveScene().name);
        foreach (Animator animator in Object.FindObjectsOfType<Animator>())
            Engine.Out.WriteLine("animator " + animator.gameObject.name + ": " + animator.state);
        foreach (CanvasGroup group in Object.FindObjectsOfType<CanvasGroup>())
            Engine.Out.WriteLine("alpha " + group.gameObject.name + ": " + group.alpha.ToString("0.##", CultureInfo.InvariantCulture));
        foreach (Text text in Object.FindObjectsOfType<Text>())
            Engine.Out.WriteLine("text " + text.gameObject.name + ": " + text.text.Replace("\n", " / "));
    }
}
