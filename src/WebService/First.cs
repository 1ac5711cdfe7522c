/*
 * Sets up a demo page when a client connects. It enlarges the "Hello" element and routes its
 * mouse-down to Hello_OnMouseDown, places "Display", fills "Select1" with five options, appends a
 * new text input to "form1", captions "grid" and writes row and column labels into its cells. Each
 * later click shifts the row numbers shown.
 */
using Scot;

namespace WebService
{
  internal class First : Document
  {
    private int shift = 0;
    private Table tbl;

    protected override void OnConnect()
    {
      Element Hello = Elements["Hello", typeof (Element)];
      Element Display = Elements["Display", typeof (Element)];
      Hello.Style.FontSize = 90;
      Hello.OnMouseDown += Hello_OnMouseDown;
      Hello.UpdateRemoteEvents();
      Display.Text = "- Display";
      Display.Style.Position = Position.Absolute;
      Display.Style.Left = 300;
      Display.Style.Top = 0.8f;
      Display.Text += Elements["grid", typeof (Element)]
        .ChildNodes.Length.ToString();

      Select s=(Select) Elements["Select1", typeof(Select)];
      s.Options.Add("abcdef");
      s.Options.Add("bcdefg");
      s.Options.Add("cdefgh");
      s.Options.Add("defghi");
      s.Options.Add("efghij");

			// highlevel cs from ajax ccs 
      InputText input=CreateElement<InputText>();
      InputForm form=GetElementsById<InputForm> ("form1");
      Collection<Option> options=GetElementsByTagName<Option> ("option");
      // options[2] needs at least three option elements; the next line then replaces text with the
      // option count.
      string text=options[2].Text;
      text=options.Length.ToString();
      form.AppendChild(input);
      // grid must already hold at least five rows of five cells, because both methods index them
      // directly.
      tbl =GetElementsById<Table>("grid");
      TableCaption c= tbl.CreateCaption();
      c.Text="slsdfsdfsaffö";

			// input element to table and show
      for(int i=0;i<5;i++) 
        for(int j=0;j<5;j++) 
          tbl.Rows[i].Cells[j].Text= 
            "Row: "+i+" Col: "+j;					
    }

    // change the data
    private void Hello_OnMouseDown(object sender, JsInputEventArgs e)
    {
      // shift persists across clicks, so after two clicks cell (0,1) reads "Row: 2 Col: 1".
      shift++;
      for(int i=0;i<5;i++) 
        for(int j=0;j<5;j++) 
          tbl.Rows[i].Cells[j].Text=
            "Row: "+(i+shift)+" Col: "+j;					
    }
  }
} // WebService namespace
