/*
 * Holds a board tile's grid position, gem type and sprite.
 */
using UnityEngine;

public class PrototypeGemTile : MonoBehaviour {
    public int row;
    public int col;

    public ProtoGemEnum GemType;

    public Sprite ImageSprite;

    void Start() {
    }
}
