/*
 * Describes one icon placed on a map location: a behavior name, an icon name, the location it
 * belongs to, and an x/y offset and scale, which default to no offset and unit scale. It also
 * turns the icon name into a resource path.
 */
using MisaFen;
using MisaFen.Internal;
using MisaFen.Localization;
using System;
using UnityEngine;

public class LocationIconPlacement {
    public string Behavior = string.Empty;
    public string Icon = string.Empty;
    public string LocationName = string.Empty;
    public float Xoffset = 0.0f;
    public float Yoffset = 0.0f;
    public float Xscale = 1.0f;
    public float Yscale = 1.0f;

    /// <summary>
    /// With a null origin, every field keeps its default. Otherwise each of the seven fields is
    /// copied from the origin.
    /// </summary>
    public LocationIconPlacement( LocationIconPlacement _origin )
    {
        if( _origin != null )
        {
            Behavior = _origin.Behavior;
            Icon = _origin.Icon;
            LocationName = _origin.LocationName;
            Xoffset = _origin.Xoffset;
            Yoffset = _origin.Yoffset;
            Xscale = _origin.Xscale;
            Yscale = _origin.Yscale;
        }
    }

    /// <summary>
    /// An empty or null Icon gives an empty path. Otherwise the icon name is prefixed, so "Tree"
    /// becomes "UI/MapProp/Tree".
    /// </summary>
    public string Path
    {
        get
        {
            if( System.String.IsNullOrEmpty( Icon ) )
            {
                return String.Empty;
            }

            return "UI/MapProp/" + Icon;
        }
    }
}
