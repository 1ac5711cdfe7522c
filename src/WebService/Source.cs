using System;
using Scot;

namespace WebService
{
  // This class shows a source text as example for html and C# code
  // So the examples could be demonstrated in scot and cs source

  public class Source : Document
  {
    private string Filename;
    private TextArea TextArea;
		
    protected override void OnConnect()
    {
      TextArea = (TextArea) Elements["text", typeof (TextArea)];	

      // with button show
      // change "Name.htm" to a Name.cs if necessary
      Button Showsample = (Button) Elements["Sample", typeof (Button)];
      Showsample.OnClick += ShowSample_OnClick;

      // button to show source
      Button ShowCode = (Button) Elements["ShowCode", typeof (Button)];
      ShowCode.OnClick += Codebtn_OnClick;

      // button to show source
      Button ShowHtml = (Button) Elements["ShowHtml", typeof (Button)];
      ShowHtml.OnClick += Htmlbtn_OnClick;

      // to show the source over the menue use only the file
      // parameter name without extension
      Filename = Parameters["file"];
      ShowSrc();
    } // OnConnect


    // show doc without Code
    private void ShowSample_OnClick(object sender, JsInputEventArgs e)
    {
      // Strips a trailing "Code" so the page name is used, e.g. "GameCode" becomes "Game". The
      // length check keeps Substring from failing on names shorter than four characters and leaves
      // a bare "Code" as it is.
      if (!(Filename.Length <= 4) && ("Code".CompareTo(
        Filename.Substring(Filename.Length - 4, 4)) == 0))
        Filename = Filename.Substring(0, Filename.Length - 4);

      Window.Location.Replace(Filename + ".htm");

    }

    // show the source
    private void Htmlbtn_OnClick(object sender,
      JsInputEventArgs e)
    {
      if (!(Filename.Length <= 4) && ("Code".CompareTo(
        Filename.Substring(Filename.Length - 4, 4)) == 0))
        Filename = Filename.Substring(0, Filename.Length - 4);
      ShowSrc();
    }

    // s show the source
    private void Codebtn_OnClick(object sender,
      JsInputEventArgs e)
    {
      // Appends "Code" only when it is not already there, so repeated clicks never give
      // "GameCodeCode".
      if (!(Filename.Length <= 4) && ("Code".CompareTo(
        Filename.Substring(Filename.Length - 4, 4)) == 0))
      {
      }
      else
        Filename += "Code";
      ShowSrc();
    }

    // this is a member because with the up and but there 
    // is a not needed flicker
    private void ShowSrc()
    {
      string text = Properties.Resources.ResourceManager.GetString
        (Filename);
      // GetString returns null when no resource has this name.
      TextArea.Text = text;
    }

  } // class Source
} // namespace WebService
