using System;
using System.Data;
using System.IO;
using System.Text;

using Scot;

namespace WebService
{
  // Further informations for the database versus C# please
  // look at Documentation/ODBC.eps

  public class Database : Document
  {
    // Colums to handle:
    // number, Name, Surname, street, plz, City, Tel
    // len:     6,  30,      40,     40,   5,   30,  30

    // solutions with other languages
    // Link for a php solution
    // http://gamelet.geekodrome.com/article/115-WebSocket-with-PHP.html
    // 
    // Link for an AJAX solution
    // http://www.velocityreviews.com/forums/t339300-inserting-html-in-div-tag-using-ajax.html

    private int page = 12;
    private int CurrentPos = 0;
		
    private Input[] DataInput; // array of inputs to insert the data
    private DataTable table; // xml formatted as table
    private Table datagrid;



    protected override void OnConnect ()
    {
      // READ THE DATA
      Elements["btnfirst"].OnClick +=first; // goto first 
      Elements["btnpreviouspage"].OnClick +=previouspage; // goto previouspage
      Elements["btnprevious"].OnClick +=previous; // goto previous
      Elements["btnnext"].OnClick +=next; // goto next
      Elements["btnnextpage"].OnClick +=nextpage; // goto nazt page
      Elements["btnlast"].OnClick +=last; // goto last
      datagrid=(Table) Elements["datagrid",typeof(Table)];

      // read the Persons to fill the data matrix
      table = ReadTable (); 		
      // One slot per column, in column order. Inputs whose datafield names no column are ignored,
      // and columns without an input keep a null slot.
      DataInput=new Input[table.Columns.Count];
      foreach (Input item in GetElementsByTagName<Input>("input")) 
      { 
        // db = datafield name	
        string db=item.Attribute["datafield"];
        DataColumn dc =table.Columns[db];
        if (dc!=null)					
          DataInput[table.Columns.IndexOf(dc)]=item;
      }

      // builds the rows and columns for the datagrid
      for(int i=1;i<page;i++) 
      {
        // Appends page - 1 = 11 body rows of 4 cells each. Row 0 is taken as the header row
        // already in the page.
        datagrid.AppendTag("tr");
        Row nf=datagrid.LastChild.ChangeType<Row>();
        for(int k=0;k<4;k++) 
          nf.AppendTag("td");
      }

      UpdateRec(0);
      base.OnConnect();
    } // OnConnect

    // helper for fill the data 
    void UpdateRec(int Pos)
    {
      int cnt=0;
      foreach (DataColumn it in table.Columns) 
      {// fill the master form
        // cnt still advances for columns without an input, so it stays equal to the column index.
        if (DataInput[cnt]!=null)
          DataInput[cnt].Value=
            table.Rows[Pos][cnt] is DBNull ?"":	// DBNull = no data
            table.Rows[Pos][cnt].ToString();
        cnt++;
      }
	
      // The grid shows rows rp+1 to rp+11. Near the end rp is pulled back so the last row fills
      // the last line. With 100 rows and Pos 95: rp is 94, 94+13 >= 100, so rp becomes 88 and rows
      // 89..99 are shown.
      int rp =Pos-1 ;
      if (rp+page +1 >= table.Rows.Count)  
        rp =table.Rows.Count - page; 
	
      //init Names 	x0 = 1 	x1=2 	x2=3 	x3=4
      for(int k=0;k<4;k++) 
        datagrid.Rows[0].Cells[k].Text=
          table.Columns[k].ColumnName;
		
      // fill the 2 datagrids
      for(int k=1;k<page;k++)  // the first is the Table header	
      {
        // Only the first four columns appear in the grid.
        for(int j=0;j<4;j++) // field names
        {
          if (table.Rows[rp+k][j] is DBNull)
            datagrid.Rows[k].Cells[j].Text=""; 
          else
            datagrid.Rows[k].Cells[j].Text=
              table.Rows[rp+k][j].ToString();
        }
      }
    }// UpdateRec


    // first element
    private void first(object sender, JsInputEventArgs e)
    {
      CurrentPos = 0;
      UpdateRec(CurrentPos);
    } //first

    // goto page -1
    private void previouspage(object sender, JsInputEventArgs e)
    {
      // At exactly one page from the start, either branch gives 0.
      if (CurrentPos>page)
        CurrentPos-=page;
      else
        CurrentPos=0;
      UpdateRec(CurrentPos);
    } // previouspage

    // goto -1
    private void previous(object sender, JsInputEventArgs e)
    {
      if (CurrentPos>0)
        CurrentPos-=1;
      UpdateRec(CurrentPos);
    } // previous

    // goto +1 
    private void next(object sender, JsInputEventArgs e)
    {
      if (CurrentPos<table.Rows.Count-1)
        CurrentPos+=1;
      UpdateRec(CurrentPos);
    } // next

    // next page
    private void nextpage(object sender, JsInputEventArgs e)
    {
      // Jumps a full page while one fits, otherwise clamps to the last row.
      if (CurrentPos<table.Rows.Count-1-page)
				CurrentPos+=page;
			else
				CurrentPos=table.Rows.Count-1;
			UpdateRec(CurrentPos);
    } // nextpage

		// last
    private void last(object sender, JsInputEventArgs e)
    {
			CurrentPos=table.Rows.Count-1;
			UpdateRec(CurrentPos);
    } // last
		
	
		// read the table see at the top of the document
		private DataTable ReadTable()
		{ // get the data from the xml (binaries)
			// prepare for the xml reader
      MemoryStream ms=
        new MemoryStream(Encoding.UTF8.GetBytes(Properties.Resources.Persons));
      DataSet myDataSet =new DataSet();
			// read the xml's under properties\Persons.xml
      myDataSet.ReadXml(ms);  
      // Only the first table of the XML is used. An XML that yields no table makes this index
      // throw.
      DataTable table=myDataSet.Tables[0];// here it is ...
			return table;
		} // ReadTable
		
    } // class Database
} // namespace WebService
