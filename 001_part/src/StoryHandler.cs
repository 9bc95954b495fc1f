/*
 * Serializable data pairing each character with its named expression sprites.
 */
using System;
using UnityEngine;

[System.Serializable]
public class EXPRESSIONS
{
    public string expressionName;
    public Sprite expressionTexture;
}

[System.Serializable]
public class CHARACTERSEXPRESSIONS
{
    public CHARACTERS character;
    public EXPRESSIONS[] expressions;
}
