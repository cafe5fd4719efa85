/*
 * One board piece: its cell, its species and the view that draws it. Selection state lives in the
 * view.
 */
using System;

public class Animal {

    public int column, row;

    public AnimalType animalType;

    public AnimalView view;

    public bool Selected { get { return view.Selected; } set { view.Selected = value; } }

    public static int TotalTypesCount()
    {
        return Enum.GetNames(typeof(AnimalType)).Length;
    }

    public static AnimalType RandomType()
    {
        // Integer Range excludes the upper bound, so the cast only works if the enum values run 0
        // to count-1.
        return (AnimalType)UnityEngine.Random.Range(0, TotalTypesCount());
    }

    public override string ToString()
    {
        return string.Format("type:{0} square:({1}, {2})", animalType, column, row);
    }
}
