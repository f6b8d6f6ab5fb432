using UnityEngine;

/// <summary>
/// A car's stats for each of its levels.
/// </summary>
public class CarStats : ScriptableObject
{
    public Carstat[] level;
}

[System.Serializable]
public class Carstat
{
    public float topSpeed;
    public float accleration;
    public float handling;
    public float maxHealth;
}
