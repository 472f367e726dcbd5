/*
 * Serializable save record: a name, skin lock flags, gold, equipped skin index, ad-claim time.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GameSave
{
    public string playerName;
    public List<SaveableSkin> skins;
    public int gold;
    public int equipedSkin;
    public DateTime nextAdClaim;
}
