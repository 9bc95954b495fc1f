/*
 * Shows one dialogue choice on a TextMeshPro label with a background image. UpdateLine stores the
 * choice's code, text and priority and types the text, Show and Hide switch both parts on and off,
 * and the getters return the stored values.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class DialogueOption : MonoBehaviour
{
    public TextMeshProUGUI textObject;
    public string lineString;
    public string linecode;
    public int priorityValue;
    public Image backgroundObject;

    [HideInInspector]
    public bool stopType;

    // Default delay between letters
    public float typeDelay = 0.01f;

    // Start with pre-set memory
    public System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(50);

    /// <summary>
    /// Always returns true; the whole text is built in this one call.
    /// </summary>
    public virtual bool UpdateLine(string code, string line, int priority)
    {
        if (MissionManager.debugDialogue)
        {
            Debug.Log("Option: "+ line);
        }
        linecode = code;
        lineString = line;
        priorityValue = priority;

        TypewriterEffect(lineString);

        return true;
    }

    public virtual void Hide()
    {
        if (textObject.enabled)
        {
            textObject.enabled = false;
            backgroundObject.enabled = false;
        }
        Clear();
    }

    /// <summary>
    /// Does nothing while visible or while pauseMenu reports a pause; otherwise it shows both parts
    /// and retypes the line through ReType.
    /// </summary>
    public virtual void Show()
    {
        if (!textObject.enabled && !pauseMenu.paused)
        {
            textObject.enabled = true;
            backgroundObject.enabled = true;
            StartCoroutine(ReType());
        }
    }

    /// <summary>
    /// The label stays empty for one frame before the line is typed again.
    /// </summary>
    public virtual IEnumerator ReType()
    {
        stopType = true;
        Clear();

        yield return null;

        TypewriterEffect(lineString);
    }

    /// <summary>
    /// With dialogueSystem.bigText at 1, once past half the line and past 10 characters, the next
    /// space becomes a newline and the count restarts; a 40-character line breaks at the first
    /// space after character 20.
    /// </summary>
    public virtual void TypewriterEffect(string textToType)
    {
        stopType = false;
        // Typing starts over, so a line typed before is not kept in front of this one.
        stringBuilder.Remove(0, stringBuilder.Length);

        // Helper counter that defines when to cut off to new line
        int characterCount = 0;
        bool firstWord = false;

        // Split line into char
        foreach (char letter in textToType.ToCharArray())
        {

            if (stopType)
            {
                return;
            }

            characterCount++;
            // If we fill half the maximum length, we cut at the 'next' occurring ' ' (Space) to make a new line.
            if (characterCount > (textToType.Length * (1f / 2f)) && characterCount > 10 && dialogueSystem.bigText == 1) //bigtext defined in dialogue manager.
            {
                if (letter == ' ')
                {
                    stringBuilder.Append('\n');
                    characterCount = 0;
                    firstWord = true;
                }
                else
                {
                    stringBuilder.Append(letter);
                }
            }
            else
            {
                // A ?, ! or : right after a break replaces the newline with a space so the mark
                // stays on the line before; the count of 50 then lets the next space break again
                // on lines up to 101 characters.
                if (firstWord && characterCount == 1 && (letter == '?' || letter == '!' || letter == ':'))
                {
                    stringBuilder.Remove(stringBuilder.Length - 1, 1);
                    stringBuilder.Append(' ' + letter.ToString());
                    characterCount = 50;
                }
                else
                {
                    stringBuilder.Append(letter);
                }
            }


            //Update
            textObject.text = stringBuilder.ToString();
        }
    }

    public virtual string GetLine()
    {
        return lineString;
    }

    public virtual string GetLinecode()
    {
        return linecode;
    }

    public virtual int GetPriority()
    {
        return priorityValue;
    }

    public virtual void Clear()
    {
        textObject.text = "";
        stringBuilder.Remove(0, stringBuilder.Length);
    }
}
