/*
 * Checks the pane that Common.InitZedGraph builds on a fresh ZedGraphControl: three hidden curves,
 * both secondary axes hidden, a date X axis and no legend.
 */
using DT_195;
using Xunit;
using ZedGraph;

namespace DT_195.Tests
{
    /// <summary>
    /// The chart set-up that Page_DataSheet's check boxes and labels rely on.
    /// </summary>
    public class ChartTests
    {
        [Fact]
        public void InitZedGraphGivesThreeHiddenCurvesOnTheirAxes()
        {
            var control = new ZedGraphControl();
            Common.InitZedGraph(control);
            var pane = control.GraphPane;

            Assert.Equal(3, pane.CurveList.Count);
            Assert.All(pane.CurveList, c => Assert.False(c.IsVisible));
            Assert.False(pane.CurveList[0].IsY2Axis);
            Assert.True(pane.CurveList[1].IsY2Axis);
            // A curve not on Y2 with YAxisIndex 1 is drawn on the axis that AddYAxis appended
            // after the default Y axis.
            Assert.Equal(1, pane.CurveList[2].YAxisIndex);
            Assert.False(pane.YAxisList[1].IsVisible);
            Assert.False(pane.Y2Axis.Scale.IsVisible);
            Assert.Equal(AxisType.Date, pane.XAxis.Type);
            Assert.False(pane.Legend.IsVisible);
        }
    }
}
