/*
 * Serializable per-skin record that carries only a locked flag.
 */
using System;

[Serializable]
public class SaveableSkin
{
    public bool locked;
}
