/*
 * An inspector attribute that stores a method name, a button label, whether the field's value is
 * used, and the binding flags for finding the method. Each shorter constructor chains to the full
 * one. Where a value is omitted, it uses the method name as the label, false for useValue and
 * public instance binding.
 */
using System.Reflection;
using UnityEngine;
using System.Runtime.InteropServices;

public class ButtonAttribute : PropertyAttribute
{
    public string methodName;
    public string buttonName;
    public bool useValue;
    public BindingFlags flags;

    /// <summary>
    /// Optional with DefaultParameterValue gives flags a constant default, so an attribute usage
    /// may leave it out.
    /// </summary>
    public ButtonAttribute(string methodName, string buttonName, bool useValue, [Optional, DefaultParameterValue(BindingFlags.Public | BindingFlags.Instance)] BindingFlags flags)
	{
		this.methodName = methodName;
		this.buttonName = buttonName;
        this.useValue = useValue;
		this.flags = flags;
	}

    public ButtonAttribute(string methodName, bool useValue, BindingFlags flags)
        : this(methodName, methodName, useValue, flags)
    {
    }

    public ButtonAttribute(string methodName, bool useValue)
        : this(methodName, methodName, useValue, BindingFlags.Public | BindingFlags.Instance)
    {
    }


    public ButtonAttribute(string methodName, string buttonName, BindingFlags flags)
        : this(methodName, buttonName, false, flags)
    {
    }

    public ButtonAttribute(string methodName, string buttonName)
        : this(methodName, buttonName, false, BindingFlags.Public | BindingFlags.Instance)
    {
    }
    

    public ButtonAttribute(string methodName, BindingFlags flags)
        : this(methodName, methodName, false, flags)
    {
    }

	public ButtonAttribute(string methodName)
		: this(methodName, methodName, false, BindingFlags.Public | BindingFlags.Instance)
	{
	}
}
