/*
 * Serializable data holder for two strings and four textures, editable inside other serialized
 * Unity objects.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class CHARPROPERTIES
{		
	public string titString;
	public string titName;

	public Texture2D maskTexture;
	public Texture2D occlTexture;
	public Texture2D emisTexture;
	public Texture2D BGTexture;

}
