/*
 * Serializable holder of three integers for a wounded bee, filled in by its constructor.
 */
using UnityEngine;

[System.Serializable]
public class WoundedBeeData
{
    public int Name;
    public int Num;
    public int Health;

    public WoundedBeeData(int Name, int Num, int Health)
    {
        this.Name = Name;
        this.Num = Num;
        this.Health = Health;
    }
}
