/*
 * Provides two kinds of extension helpers. One pair keeps a plain List in step with an
 * ObservableCollection by hooking its change event. The two Scale methods multiply numbers and
 * points by a factor. BindCollectionChangedHandler returns the handler it attached, and the caller
 * must keep it and pass it to RemoveCollectionChangedHandler to detach it.
 */
using Eto.Drawing;

using MgLoadCore.Geometry;

using Rhino.Geometry;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Media.Media3D;

namespace GarroVan.PlugIn;

public static class Extensions
{
    /// <summary>
    /// Only Add and Remove are mirrored, while Replace, Move and Reset are ignored. Only the first
    /// entry of NewItems or OldItems is read, so a change carrying several items syncs just one of
    /// them. A given add or remove action replaces the default list operation instead of running
    /// alongside it.
    /// </summary>
    public static NotifyCollectionChangedEventHandler BindCollectionChangedHandler<T>(this ObservableCollection<T> observable, List<T> source, Action<T> add = null, Action<T> remove = null)
    {
        NotifyCollectionChangedEventHandler handler = (s, e) =>
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                T toAdd = (T)e.NewItems[0];
                if (add == null)
                    source.Add(toAdd);
                else
                    add.Invoke(toAdd);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                try
                {
                    T toRemove = (T)e.OldItems[0];
                    if (remove == null)
                        source.Remove(toRemove);
                    else
                        remove.Invoke(toRemove);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        };

        observable.CollectionChanged += handler;

        return handler;
    }
    /// <summary>
    /// Detaching only works with the very delegate returned by BindCollectionChangedHandler,
    /// because a newly written lambda would not match it.
    /// </summary>
    public static void RemoveCollectionChangedHandler<T>(this ObservableCollection<T> observable, NotifyCollectionChangedEventHandler handler)
    {
        observable.CollectionChanged -= handler;
    }

    public static double Scale(this double val, double scale)
    {
        return val * scale;
    }

    public static MgLoadCore.Geometry.Point3D Scale(this MgLoadCore.Geometry.Point3D val, double scale, bool mirrorY)
    {
        // With mirrorY set, only the Y factor is negated, so scale 2 turns (1, 3, 4) into (2, -6,
        // 8).
        double yScale = mirrorY ? -scale : scale;
        return new MgLoadCore.Geometry.Point3D(val.X.Scale(scale), val.Y.Scale(yScale), val.Z.Scale(scale));
    }
}
