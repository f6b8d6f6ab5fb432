/*
 * Asset data for one car: its id, icon, per-level stats, current level, and owned and selected
 * flags.
 */
using UnityEngine;

public class Car : ScriptableObject
{
    public int carId;
    public Sprite carIcon;
    public CarStats carstatsHolder;
    public int CarLevel;
    public bool IsOwned;
    public bool SelectedCar;
}
