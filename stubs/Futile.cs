// Stand-in for Futile, the game's renderer: a tree of nodes that keeps what it would draw, and the atlas of named elements.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FNode
{
    public float x;
    public float y;
    public float alpha = 1;
    public float scaleX = 1;
    public float scaleY = 1;
    public bool isVisible = true;
    public FContainer container;

    public float scale
    {
        get => this.scaleX;
        set
        {
            this.scaleX = value;
            this.scaleY = value;
        }
    }

    public void SetPosition(Vector2 pos)
    {
        this.x = pos.x;
        this.y = pos.y;
    }

    public Vector2 GetPosition() => new Vector2(this.x, this.y);

    public void RemoveFromContainer()
    {
        this.container?.children.Remove(this);
        this.container = null;
    }
}

public class FContainer : FNode
{
    public List<FNode> children = new List<FNode>();

    public void AddChild(FNode node)
    {
        node.RemoveFromContainer();
        this.children.Add(node);
        node.container = this;
    }
}

public class FShader
{
    public string name;
}

public class FAtlasElement
{
    public string name;
    public Vector2 sourceSize;
}

public class FSprite : FNode
{
    public FAtlasElement element;
    public FShader shader;
    public Color color = new Color(1, 1, 1);

    public FSprite(string elementName, bool quadType)
    {
        this.element = Futile.atlasManager.GetElementWithName(elementName);
    }
}

public class FLabel : FNode
{
    const float glyphWidth = 8;
    const float glyphHeight = 15;

    public string font;
    public string text;

    public FLabel(string font, string text)
    {
        this.font = font;
        this.text = text;
    }

    /// <summary>
    /// Width is eight per character and height is 15, with no font metrics, where Futile measures
    /// the text as laid out in the label's font.
    /// </summary>
    public Rect textRect => new Rect { width = this.text.Length * glyphWidth, height = glyphHeight };
}

public class FAtlasManager
{
    readonly Dictionary<string, FAtlasElement> elements = new Dictionary<string, FAtlasElement>();

    public FAtlasManager()
    {
        this.elements["Futile_White"] = new FAtlasElement { name = "Futile_White", sourceSize = new Vector2(10, 10) };
    }

    public bool DoesContainElementWithName(string name) => this.elements.ContainsKey(name);

    public FAtlasElement GetElementWithName(string name)
    {
        if (!this.elements.TryGetValue(name, out FAtlasElement element))
            throw new Exception("Couldn't find element named '" + name + "'");
        return element;
    }

    public void LoadAtlasFromTexture(string name, Texture2D texture, bool textureFromAsset)
    {
        this.elements[name] = new FAtlasElement { name = name, sourceSize = new Vector2(texture.width, texture.height) };
    }
}

public static class Futile
{
    public static FAtlasManager atlasManager = new FAtlasManager();
}
