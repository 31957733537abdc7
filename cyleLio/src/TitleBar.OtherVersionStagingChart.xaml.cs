/*
 * Prints a one-page landscape staging chart for the current plan. It has a header with patient and
 * doctor lines and a logo, a footer, a legend row, then a grid with teeth as rows and stages as
 * columns, showing coloured bars, attachment markers and IPR values. OnPrintClick sets up a
 * PrintDocument and captures the page bounds and alignment data. All drawing happens in the
 * PrintPage handler, which shrinks the captured rectangle step by step as the header, footer and
 * legend take up space.
 */
namespace cyleLio
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Drawing;
  using System.Drawing.Printing;

  using cyleLio.Core;
  using cyleLio.Properties;
  using cyleLio.View;
  using Xceed.Wpf.Toolkit;
  using Brushes = System.Drawing.Brushes;
  using Image = System.Drawing.Image;
  using Point = System.Drawing.Point;
  using Rectangle = System.Drawing.Rectangle;
  using Font = System.Drawing.Font;
  using Color = System.Drawing.Color;

  /// <summary>
  /// 标题条
  /// </summary>
  public partial class TitleBar : UserControl
  {
    void OnPrintClick()
    {
      PrintDocument pd = new PrintDocument();
      //设置为横向打印
      pd.DefaultPageSettings.Landscape = true;
      // The alignment data is read when the click is handled, not when the page is drawn.
      // StageCount, ToothCount, ToothAlignInfos and IPRInfos all come from this object.
      var alignInfo = Tooth3DProvider.Movie.AlignInfo;
      RectangleF rect = pd.DefaultPageSettings.Bounds;
      // Insets the page by 20 on every side. For example, a bounds width of 1100 gives a drawing
      // width of 1060 starting at Left + 20.
      rect = new RectangleF(rect.Left + 20, rect.Top + 20, rect.Width - 40, rect.Height - 40);
      // The handler never sets HasMorePages, so exactly one page is printed.
      pd.PrintPage += delegate(object o, PrintPageEventArgs e)
      {
        Graphics g = e.Graphics;
        Font fontNorm = new Font("黑体", 10);
        Brush brush = Brushes.Black;
        Brush brushGray = Brushes.DarkGray;
        Brush brushBlue = new SolidBrush(Color.FromArgb(255, 0, 139, 205));
        Pen pen = new Pen(brush, 0.2f);
        // headHeight adds up the measured header lines and footHeight keeps the taller of the two
        // footer strings. Both are subtracted from rect before the chart is laid out.
        float headHeight = 0f;
        float footHeight = 0f;

        //标题
        SizeF size;
        PointF point = rect.Location;
        string str = Rs.GetStringValue("strConsultationCourse");
        g.DrawString(str, fontNorm, brush, point);
        headHeight += g.MeasureString(str, fontNorm).Height;

        string strPatientInfo = string.Format("{0}: {1}", Rs.GetStringValue("Title_ClinicalDiagnosis_patient"), VM.Plan.PatientName.ToString(GlobalManager.AppSettings.Movie.PatientDisplayMode));  //患者信息
        // Each header line after the title is indented 20 and placed under the previous one using
        // the running headHeight.
        g.DrawString(strPatientInfo, fontNorm, brush, new PointF(point.X + 20, point.Y + headHeight));
        headHeight += g.MeasureString(strPatientInfo, fontNorm).Height;

        string title = string.Format("{0}: {1}", Rs.GetStringValue("Title_ClinicalDiagnosis_doc"), GlobalManager.AppSettings.Movie.DoctorName);
        g.DrawString(title, fontNorm, brush, new PointF(point.X + 20, point.Y + headHeight));
        headHeight += g.MeasureString(title, fontNorm).Height;

        Image logo = Image.FromStream(Application.GetResourceStream(new Uri("Resources/Logo.png", UriKind.Relative)).Stream);
        g.DrawImage(logo, rect.Right - logo.Width, rect.Top);
        // The logo sits at the top-right corner, so the header height becomes the larger of the
        // text stack and the logo height. This keeps the chart below both.
        if (logo.Height > headHeight)
        {
          headHeight = logo.Height;
        }

        //页脚
        str = Rs.GetStringValue("Print_Footer_Left");
        size = g.MeasureString(str, fontNorm);
        g.DrawString(str, fontNorm, brush, rect.Location.X, rect.Bottom - size.Height);
        footHeight = size.Height;

        str = Rs.GetStringValue("Print_Footer_Right");
        size = g.MeasureString(str, fontNorm);
        // The right footer is right-aligned by subtracting its measured width from rect.Right.
        g.DrawString(str, fontNorm, brushGray, rect.Right - size.Width, rect.Bottom - size.Height);
        if (size.Height > footHeight)
        {
          footHeight = size.Height;
        }

        // Removes header and footer space from the drawing area. With a height of 810, a header of
        // 60 and a footer of 15, the top moves down 60 and the height becomes 735.
        rect = new RectangleF(rect.Left, rect.Top + headHeight, rect.Width, rect.Height - headHeight - footHeight);

        //表头行
        float rowHeight = 20f;
        // Legend row: each item is a label followed by a swatch, and x advances past both plus a
        // 4-unit gap.
        float space = 4f;
        float x = rect.Left;

        str = Rs.GetStringValue("strIPR");
        size = g.MeasureString(str, fontNorm);
        g.DrawString(str, fontNorm, brush, x, rect.Top + (rowHeight - size.Height) / 2);
        x += size.Width;
        // A 4.8-tall swatch is centred in the 20-tall row: its top sits (20 - 4.8) / 2 = 7.6 below
        // rect.Top.
        g.FillRectangle(brushBlue, x, rect.Top + (rowHeight - 4.8f) / 2, 20, 4.8f);
        x += 20 + space;

        str = Rs.GetStringValue("strAdjustWire");
        size = g.MeasureString(str, fontNorm);
        g.DrawString(str, fontNorm, brush, x, rect.Top + (rowHeight - size.Height) / 2);
        x += size.Width;
        g.FillRectangle(Brushes.Red, x, rect.Top + (rowHeight - 4.8f) / 2, 20, 4.8f);
        x += 20 + space;

        str = Rs.GetStringValue("strTurning");
        size = g.MeasureString(str, fontNorm);
        g.DrawString(str, fontNorm, brush, x, rect.Top + (rowHeight - size.Height) / 2);
        x += size.Width;
        g.FillRectangle(Brushes.LightGray, x, rect.Top + (rowHeight - 4.8f) / 2, 20, 4.8f);
        x += 20 + space;

        // This 8-wide, 12.8-tall orange diamond is the same shape as the arrow used below for
        // positive IPR values.
        DrawFilledPolygon(g, Brushes.Orange, new PointF[] {
          new PointF(0 , 6.4f),
          new PointF(4 , 0),
          new PointF(8 , 6.4f),
          new PointF(4 , 12.8f),
        }, new PointF(x, rect.Top + (rowHeight - 12.8f) / 2));
        x += 12.8f + space;

        str = Rs.GetStringValue("strPressing");
        size = g.MeasureString(str, fontNorm);
        g.DrawString(str, fontNorm, brush, x, rect.Top + (rowHeight - size.Height) / 2);
        x += size.Width;
        // This violet shape matches the marker drawn for IsAttachmentAdded in the grid. The next
        // one matches IsAttachmentRemoved.
        DrawFilledPolygon(g, Brushes.BlueViolet, new PointF[] {
          new PointF(2.4f, 0),
          new PointF(2.4f, 4.8f),
          new PointF(0, 4.8f),
          new PointF(4.8f, 9.6f),
          new PointF(9.6f, 4.8f),
          new PointF(7.2f, 4.8f),
          new PointF(7.2f, 0),
        }, new PointF(x, rect.Top + (rowHeight - 9.6f) / 2));
        x += 20 + space;

        str = Rs.GetStringValue("strPulling");
        size = g.MeasureString(str, fontNorm);
        g.DrawString(str, fontNorm, brush, x, rect.Top + (rowHeight - size.Height) / 2);
        x += size.Width;
        DrawFilledPolygon(g, Brushes.BlueViolet, new PointF[] {
          new PointF(2.4f, 4.8f),
          new PointF(2.4f, 9.6f),
          new PointF(7.2f, 9.6f),
          new PointF(7.2f, 4.8f),
          new PointF(9.6f, 4.8f),
          new PointF(4.8f, 0),
          new PointF(0, 4.8f),
        }, new PointF(x, rect.Top + (rowHeight - 9.6f) / 2));
        x += 20 + space;

        // Insets the grid another 20 per side below the legend. This leaves room for stage numbers
        // above it (at Top - 16) and tooth numbers on both sides.
        rect = new RectangleF(rect.Left + 20, rect.Top + rowHeight + 20, rect.Width - 40, rect.Height - rowHeight - 40);
        g.DrawRectangle(pen, rect.Left, rect.Top, rect.Width, rect.Height);

        //列数
        int cols = alignInfo.StageCount;
        //行数
        int rows = alignInfo.ToothCount;

        //列头
        for (int j = 0; j < cols; j += 5)
        {
          // A vertical line and label are drawn every 5th stage. With 23 stages and a width of
          // 920, stage 5 falls at Left + 200.
          float lineX = rect.Left + rect.Width * j / cols;
          g.DrawLine(pen, new PointF(lineX, rect.Top), new PointF(lineX, rect.Top + rect.Height));
          g.DrawString(j.ToString(), fontNorm, brushGray, lineX, rect.Top - 16f);
        }

        //行头
        for (int i = 0; i < rows; i++)
        {
          // Tooth numbers are 1-based and placed at the row's vertical centre minus 6, so the text
          // sits roughly centred.
          float rowY = (float)(rect.Top + rect.Height * (i + 0.5) / rows - 6d);
          g.DrawString((i + 1).ToString(), fontNorm, brushGray, rect.Left - 20f, rowY);
          g.DrawString((i + 1).ToString(), fontNorm, brushGray, rect.Left + rect.Width + 2f, rowY);
        }

        //数据
        float height = rect.Height / rows;
        float paintHeight = 4.8f;
        // Each stage column gets an equal share of the grid width, and each tooth row an equal
        // share of the height.
        float width = rect.Width / cols;
        for (int i = 0; i < rows; i++)
        {
          // ToothAlignInfos must hold at least ToothCount entries. Rows with no staging data are
          // left blank.
          ToothStagingViewControl.ToothAlignInfo toothInfo = alignInfo.ToothAlignInfos[i];
          if (toothInfo.StagingAlignInfos == null || toothInfo.StagingAlignInfos.Length == 0)
          {
            continue;
          }
          // If the first stage is marked absent, only a blue cross is drawn near the row's left
          // edge and the rest of the row is skipped.
          if (toothInfo.StagingAlignInfos[0].IsAbsent)
          {
            var pen2 = new Pen(Brushes.Blue, 2.4f);
            point = new PointF(rect.Left + 12f, rect.Top + i * height + (height - 12f) / 2);
            DrawLine(g, pen2, 0f, 0f, 12f, 12f, point);
            DrawLine(g, pen2, 0f, 12f, 12f, 0f, point);
            continue;
          }
          // A red bar is painted across the whole row first. Per-stage segments are then painted
          // over it, so stages that are neither over nor initiative stay red.
          FillRectangle(g, Brushes.Red, 0, (height - paintHeight) / 2, rect.Width, paintHeight, new PointF(rect.Left, rect.Top + i * height));
          for (int j = 0; j < cols; j++)
          {
            // StagingAlignInfos must have at least StageCount entries. A null entry keeps the red
            // base for that stage.
            var state = toothInfo.StagingAlignInfos[j];
            if (state == null)
            {
              continue;
            }
            // IsOver is tested first, so a stage that is both over and initiative shows gray.
            if (state.IsOver)
            {
              FillRectangle(g, Brushes.LightGray, j * width, (height - paintHeight) / 2, width, paintHeight, new PointF(rect.Left, rect.Top + i * height));
            }
            else if (state.IsInitiative)
            {
              FillRectangle(g, brushBlue, j * width, (height - paintHeight) / 2, width, paintHeight, new PointF(rect.Left, rect.Top + i * height));
            }
            // Markers are drawn after the bar so they appear on top. If both flags are set, only
            // the added marker is shown.
            if (state.IsAttachmentAdded)
            {
              DrawFilledPolygon(g, Brushes.BlueViolet, new PointF[] {
                new PointF(2.4f, 0),
                new PointF(2.4f, 4.8f),
                new PointF(0, 4.8f),
                new PointF(4.8f, 9.6f),
                new PointF(9.6f, 4.8f),
                new PointF(7.2f, 4.8f),
                new PointF(7.2f, 0),
              }, new PointF(rect.Left + j * width, rect.Top + i * height + (height - 9.6f) / 2));
            }
            else if (state.IsAttachmentRemoved)
            {
              DrawFilledPolygon(g, Brushes.BlueViolet, new PointF[] {
                new PointF(2.4f, 4.8f),
                new PointF(2.4f, 9.6f),
                new PointF(7.2f, 9.6f),
                new PointF(7.2f, 4.8f),
                new PointF(9.6f, 4.8f),
                new PointF(4.8f, 0),
                new PointF(0, 4.8f),
              }, new PointF(rect.Left + j * width, rect.Top + i * height + (height - 9.6f) / 2));
            }
          }
        }

        PointF[] arrow = new PointF[]{
          new PointF(0 , 6.4f),
          new PointF(4 , 0),
          new PointF(8 , 6.4f),
          new PointF(4 , 12.8f),
        };
        PointF[] block = new PointF[]{
          new PointF(0 , 0),
          new PointF(0 , 12.8f),
          new PointF(8 , 12.8f),
          new PointF(8 , 0),
        };
        foreach (ToothStagingViewControl.IPRInfo ipr in alignInfo.IPRInfos)
        {
          // An IPR marker is placed at the left edge of its stage and on the bottom boundary of
          // its tooth row, that is the line between tooth ToothIndex and the next tooth.
          point = new PointF(rect.Left + rect.Width / cols * ipr.StageIndex, rect.Top + rect.Height / rows * (ipr.ToothIndex + 1));
          if (ipr.Value > 0d)
          {
            // The shape is shifted up 6.4, half of its 12.8 height, so it is centred on the row
            // boundary.
            DrawFilledPolygon(g, Brushes.Orange, arrow, new PointF(point.X, point.Y - 6.4f));
          }
          else if (ipr.Value < 0d)
          {
            DrawFilledPolygon(g, Brushes.Blue, block, new PointF(point.X, point.Y - 6.4f));
          }
          // The text shows the absolute value to two decimals, so the sign is shown only by the
          // shape. A value of zero draws text without any shape. The text starts 12 to the right:
          // 8 for the shape width plus a 4 gap.
          str = Math.Abs(ipr.Value).ToString("0.00");
          size = g.MeasureString(str, fontNorm);
          g.DrawString(str, fontNorm, brushGray, new PointF(point.X + 8 + 4, point.Y - size.Height / 2));
        }
      };
      // Starts the print job. The PrintPage handler above does all of the page drawing.
      pd.Print();
    }
  }
}
