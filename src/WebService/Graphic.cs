using System;
using System.Drawing;

using Scot;

namespace WebService
{
  // This is a sample how to use Scot the c# equivalent to the javascript source
  // in wwwroot\Graphic.htm
  // Scot is a library to handle html from c#
  // It is not a Framework, like ASP.NET
  // More informations per Scot and the discussion of the Sourcecode please look at
  // http://www.codeproject.com/script/forums/tm.aspx?forumid=8601&fr=26#xx3671149xx

  public class Graphic : Document
  {
    private CanvasContext paper; // javascript canvas

    protected override void OnConnect()
    {
      // canvas to draw the graphics
      paper = ((Canvas) Elements["paper",typeof(Canvas)]).Context;

      // Set red rectangle
      paper.ShadowBlur = 20;
      paper.ShadowColor = Color.Black;
      paper.FillStyle = new SolidFill(Color.Red);
      paper.FillRect(10,10, 150, 75);
      // Resets the blur so the line, arc and text below draw without a shadow.
      paper.ShadowBlur = 0;

      // Draw green lines and circle
      paper.StrokeStyle = new SolidFill(Color.Green);
      paper.MoveTo(100, 200);
      paper.LineTo(200, 100);

      paper.Stroke();
      // Starting a new path keeps the next Stroke from drawing the line a second time. The arc
      // runs 0 to 2π, a full circle of radius 100 around (250, 250).
      paper.BeginPath();
      paper.Arc(250, 250, 100, 0, 2 * Math.PI);
      paper.Stroke();

      // Set Font and draw Text
      paper.Font.Family = "Arial";
      paper.Font.Size = 30;
      paper.FillText("Graphic demo",30, 350);

      // mouse events
      Elements["paper",typeof(Canvas)].OnMouseDown+=Graphic_OnMouseDown;
      Elements["paper",typeof(Canvas)].OnMouseUp+=Graphic_OnMouseUp;
      Elements["paper",typeof(Canvas)].OnMouseMove+=Graphic_OnMouseMove;
      Elements["paper",typeof(Canvas)].OnMouseOut+=Graphic_OnMouseOut;
    } // OnConnect

    // mouse up to show box with Alert
    void Graphic_OnMouseUp(object sender, JsInputEventArgs e)
    {
      Window.Alert("Click()");
    } // Graphic_OnMouseUp

    // draw a box where the mouse is and mark it 
    void Graphic_OnMouseMove(object sender, JsInputEventArgs e)
    {
      // large font
      paper.Font.Size = 20;
      // These fill and stroke styles stay set for any later drawing on the canvas.
      paper.FillStyle=new SolidFill(Color.White);
      paper.StrokeStyle=new SolidFill(Color.Gray);
      // Paints over the box at (500, 300), 100 by 70, so the previous coordinates vanish. The text
      // baseline at y 350 lies inside the box.
      paper.FillRect(500, 300, 100, 70);
      paper.StrokeText("("+e.ClientX+","+e.ClientY+")" ,500, 350);
    } // Graphic_OnMouseMove

    // remove the box with the pos values
    void Graphic_OnMouseOut(object sender, JsInputEventArgs e)
    {
      // large font
      paper.Font.Size = 20;
      paper.FillStyle=new SolidFill(Color.White);
      paper.StrokeStyle=new SolidFill(Color.Gray);
      // Same rectangle as in the move handler, so the last coordinates are blanked.
      paper.FillRect(500, 300, 100, 70);
    } // Graphic_OnMouseOut

    // for info purpose
    void Graphic_OnMouseDown(object sender, JsInputEventArgs e)
    {
    } // Graphic_OnMouseDown
  } // class Graphic
} // namespace WebService
