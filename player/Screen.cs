// The player's screen and finger: lists the active objects that show something (texts, images,
// buttons, input fields, gems), each with a number, and acts on them by that number.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Game.Match3;
using UnityEngine;
using UnityEngine.UI;

public class PlayerScreen
{
    List<GameObject> shown = new List<GameObject>();

    /// <summary>The lines of the active objects that show something; their numbers serve Tap, Drag and Type.</summary>
    public List<string> Read()
    {
        shown.Clear();
        var lines = new List<string>();
        foreach (var root in Engine.RootObjects().Where(go => go.activeInHierarchy))
        {
            Walk(root.transform, lines);
        }
        return lines;
    }

    void Walk(Transform node, List<string> lines)
    {
        string line = Describe(node.gameObject);
        if (line != null)
        {
            lines.Add($"{shown.Count} {line}");
            shown.Add(node.gameObject);
        }
        for (int i = 0; i < node.childCount; i++)
        {
            if (node.GetChild(i).gameObject.activeInHierarchy)
                Walk(node.GetChild(i), lines);
        }
    }

    static string Describe(GameObject go)
    {
        var gem = Find<GemElement>(go);
        if (gem != null)
            return $"Gem {go.name} ({gem.Row},{gem.Column}) {gem.GemColor} {gem.Info?.Type}{(Shown(gem, "highlight") ? " lit" : "")}{(Shown(gem.Cell, "complimentSprite") ? " compliment" : "")}";
        var button = Find<Button>(go);
        if (button != null)
        {
            var label = go.GetComponentsInChildren<Text>().Select(t => t.text).FirstOrDefault(t => !string.IsNullOrEmpty(t));
            return $"Button {go.name}{(label != null ? $" \"{label}\"" : "")}{(Clickable(button) ? "" : " (disabled)")}";
        }
        var input = Find<InputField>(go);
        if (input != null)
            return $"Input {go.name} \"{input.text}\"";
        var dropdown = Find<Dropdown>(go);
        if (dropdown != null)
            return $"Dropdown {go.name} \"{dropdown.options.ElementAtOrDefault(dropdown.value)?.text}\" of {string.Join(", ", dropdown.options.Select(o => o.text))}";
        var text = Find<Text>(go);
        if (text != null && !string.IsNullOrEmpty(text.text) && !go.GetComponentsInParent<Button>().Any())
            return $"Text {go.name} \"{text.text}\"";
        var image = Find<Image>(go);
        if (image != null && image.enabled)
            return $"Image {go.name}";
        return null;
    }

    // As in Unity, a button answers a click only while it is interactable and its component is active and enabled.
    static bool Clickable(Button button) => button.interactable && button.isActiveAndEnabled;

    // Whether the sprite that the component keeps in a private field shows: a gem's tutorial highlight, its cell's compliment.
    static bool Shown(Component owner, string field) => owner != null && GameScene.Field(owner, field).GetValue(owner) is Component sprite && sprite != null && sprite.gameObject.activeInHierarchy;

    // GetComponent on a placeholder adds what it is asked for, so the screen only looks.
    static T Find<T>(GameObject go) => go == null ? default : go.GetComponents<T>().FirstOrDefault();

    GameObject At(int number) => number >= 0 && number < shown.Count && shown[number] != null ? shown[number] : null;

    public bool Tap(int number)
    {
        var button = Find<Button>(At(number));
        if (button == null || !Clickable(button))
            return false;
        button.onClick.Invoke();
        return true;
    }

    /// <summary>
    /// Presses on the first object, moves over the others and lets go over the last, a frame a step: the
    /// objects get Unity's OnMouseDown, OnMouseEnter and OnMouseUp, and Unity's mouse follows the
    /// positions they were listed at, for the screens that read Input.
    /// </summary>
    public void Drag(IList<int> numbers)
    {
        var first = At(numbers[0]);
        if (first == null)
            return;
        var others = numbers.Skip(1).Select(At).Where(g => g != null).ToList();
        var positions = others.Select(go => go.transform.position).ToList();
        Input.PressMouse(0, first.transform.position);
        first.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
        Engine.RunFrame();
        for (int i = 0; i < others.Count; i++)
        {
            Input.mousePosition = positions[i];
            if (others[i] != null)
                others[i].SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
            Engine.RunFrame();
        }
        Input.ReleaseMouse(0, Input.mousePosition);
        first.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Fills input field N, or picks the option of dropdown N that reads <paramref name="text"/>.</summary>
    public bool Type(int number, string text)
    {
        var dropdown = Find<Dropdown>(At(number));
        int option = dropdown == null ? -1 : dropdown.options.FindIndex(o => o.text == text);
        if (option >= 0)
            dropdown.value = option;
        var input = Find<InputField>(At(number));
        if (input == null)
            return option >= 0;
        input.text = text;
        input.onValueChanged.Invoke(text);
        input.onEndEdit.Invoke(text);
        return true;
    }
}
