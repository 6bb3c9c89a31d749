// Stand-in for the UnityEngine immediate-mode GUI: no drawing. Each frame's buttons, labels and
// text fields are recorded in Engine.Drawn for the host to show; a button answers true in the frame
// the host clicks its label, and a text field takes the text the host typed.
namespace UnityEngine;

public static class GUI
{
    public static bool Button( Rect position, string text )
    {
        Engine.Drawn.Add( "[" + text + "]" );
        return text == Engine.Clicked;
    }

    public static void Label( Rect position, string text ) => Engine.Drawn.Add( text );
    public static void Label( Rect position, string text, GUIStyle style ) => Label( position, text );

    public static string TextField( Rect position, string text )
    {
        text += Engine.Typed;
        Engine.Drawn.Add( "<" + text + ">" );
        return text;
    }

    public static void SetNextControlName( string name ) { }
    public static void FocusControl( string name ) { }
}

public static class GUILayout
{
    public static void BeginArea( Rect screenRect ) { }
    public static void EndArea() { }
    public static void BeginVertical() { }
    public static void EndVertical() { }
    public static void BeginHorizontal() { }
    public static void EndHorizontal() { }
    public static void Label( string text, GUIStyle style ) => GUI.Label( default, text );
    public static bool Button( string text ) => GUI.Button( default, text );
}

public enum TextAnchor
{
    MiddleCenter
}

public class GUIStyleState
{
    public Color textColor;
}

public class GUIStyle
{
    public TextAnchor alignment;
    public GUIStyleState normal = new GUIStyleState();
}

public class GUIText : Component
{
    public string text = string.Empty;
}

public static class Screen
{
    public static int width => 800;
    public static int height => 600;
}
