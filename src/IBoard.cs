/*
 * Internal interface for an object whose text is set and read.
 */
using UnityEngine;
using UnityEngine.UI;

internal interface IBoard
{
    void SetText(string str);
    string GetText();
}
