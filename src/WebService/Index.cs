using System;

using Scot;

namespace WebService
{
  // This is a sample how to use Scot the c# equivalent to the javascript source
  // in wwwroot\First.htm
  // Read the first "mails" of albert einstein and shows them with an animated "_" 

  public class Index : Document
  {
    private int Start;
    private int Stop;

    // table to show the letters
    private Table Grid1;
		
    // timer
    private Timer Timer1;

    // div to show the text 
    private Element Textdiv;
		
    // text for the display over the timer
    private string Text;

    protected override void OnConnect()
    {
      // get the objects by t
      Grid1 = (Table) Elements["grid1",typeof(Table)];
      Textdiv =  Elements["text"];

      Timer1= (Timer) Elements["timer",typeof(Timer)];
      // One character is added every 0.1 seconds.
      Timer1.Interval = TimeSpan.FromSeconds(0.1);
      Timer1.Elapsed += Timer_Elapsed;
      Timer1.Enabled = true;
      // this is faster than to read the file
      Text = Properties.Resources.text; 
      Start = Stop = 0;
    } // OnConnect


    // the timer delegate the elapsed event
    protected void Timer_Elapsed(object sender, EventArgs e)
    {
      // Stop is a length, not an end index. The shown window is Stop characters from Start. Stop
      // grows by one per tick until Start+Stop reaches Text.Length, then both reset to 0 and
      // typing restarts.
      string txt = Text.Substring(Start, Stop);
      Textdiv.Text = txt + '_'; // '_' is the cursor
      // if there are more than 14 then delete the first line
      if (CountStringOccurrences(txt,"\r\n") > 14)
      {
        // Drops the first line with its two-character "\r\n". Start and Stop move by the same
        // amount, so the window end stays put. With a 10-character first line both move by 12.
        Start += txt.IndexOf("\r\n") + 2; 
        Stop -= txt.IndexOf("\r\n") + 2;
      }
      // goto the endposition + 1 null position
      if (Start + Stop < Text.Length) 
        Stop++; 
      else Start = Stop = 0; // if finished at the beginning 
    } // Timer_Elapsed


    // helper to count the lines (only in this project) 
    private static int CountStringOccurrences(string text, string pattern)
    {
      // init count and search in the text from pos 0 to pos count
      int count = 0; int i=0;
      // search if there are matches for pattern if pos=-1 then no match
      while ((i = text.IndexOf(pattern, i)) != -1)
      { // there was a match and then the pattern goes to the next position
        // Skips past the match so overlaps are not counted. pattern must not be empty, or i never
        // advances and the loop never ends.
        i += pattern.Length;
        count++; // count the match
      }
      return count;
    } // CountStringOccurrences
  } // class Index
} // namespace WebService
