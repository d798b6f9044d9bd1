using HelixToolkit.Wpf;
using System.Windows.Media;
using System.Windows.Media.Media3D;
namespace GarroVan.PlugIn.Views.ContourView;

public static class AxisBuilder
{
    /// <summary>
    /// Adds the axis line, one tick and number label per tickInterval up to length, and a name
    /// label at the far end. A call from another thread runs again on the dispatcher, so the
    /// visuals are created and changed on the viewport's thread.
    /// </summary>
    public static void AddAxisWithLabels(HelixViewport3D viewport, Vector3D direction, double length, Color color, string axisLabel, System.Windows.Threading.Dispatcher dispatcher, double tickInterval = 1, double tickSize = 0.1)
    {
        if (!dispatcher.CheckAccess())
        {
            dispatcher.Invoke(() => AddAxisWithLabels(viewport, direction, length, color, axisLabel, dispatcher, tickInterval, tickSize));
            return;
        }

        LinesVisual3D axis = new LinesVisual3D
        {
            Color = color,
            Thickness = 1
        };

        Point3D start = new Point3D(0, 0, 0);
        Point3D end = start + direction * length;

        axis.Points.Add(start);
        axis.Points.Add(end);

        dispatcher.Invoke(() =>
        {
            viewport.Children.Add(axis);
        });
        // With length 5 and tickInterval 1, ticks fall at 1, 2, 3, 4 and 5; a tickInterval of zero
        // or below never ends the loop.
        for (double i = tickInterval; i <= length; i += tickInterval)
        {
            Point3D tickCenter = start + direction * i;
            Vector3D perpendicularDirection;

            // Ticks on an X axis point along Z; any other axis gets ticks along X.
            if (direction.X != 0)
            {
                perpendicularDirection = new Vector3D(0, 0, tickSize);
            }
            else if (direction.Y != 0)
            {
                perpendicularDirection = new Vector3D(tickSize, 0, 0);
            }
            else
            {
                perpendicularDirection = new Vector3D(tickSize, 0, 0);
            }
            Point3D tickStart = tickCenter - perpendicularDirection / 2;
            Point3D tickEnd = tickCenter + perpendicularDirection / 2;


            // Tick segments are added to the line visual after it is already in the viewport.
            axis.Points.Add(tickStart);
            axis.Points.Add(tickEnd);

            TextVisual3D label = new TextVisual3D
            {
                Text = i.ToString(),
                Position = tickCenter - perpendicularDirection,
                Foreground = new SolidColorBrush(color),
                FontSize = 20,
                Height = LoadStationRhinoPlugIn.GetOneMeterInUnit() * .25,
                Background = Brushes.Transparent

            };
            dispatcher.Invoke(() =>
            {
                viewport.Children.Add(label);
            });
        }

        // Add a label at the end of the axis
        TextVisual3D endLabel = new TextVisual3D
        {
            Text = axisLabel,
            Position = end + new Vector3D(0.2, 0.2, 0.2),
            Foreground = new SolidColorBrush(color),
            FontSize = 12
        };

        dispatcher.Invoke(() =>
        {
            viewport.Children.Add(endLabel);
        });
    }
}
