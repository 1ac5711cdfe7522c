using System;

using Scot;

namespace WebService
{
  public class Admin : Document
  {
    private int rows = 1;

    private Table datagrid;

    protected override void OnConnect()
    {
      datagrid = (Table) Elements["datagrid", typeof (Table)];

      // If a message comes from a different thread (only in the constructor)
      // there il a problem:
      // Problem: The associated element is not a member of the
      // RefElements list.  [JavaScript Error: ele is not defined].
      // see:
      // http://www.codeproject.com/script/forums/tm.aspx?forumid=8601&fr=50#xx3699834xx
      // 
      Timer Timer1;
      Timer1 = (Timer) Elements["timer", typeof (Timer)];
      Timer1.Interval = TimeSpan.FromSeconds(5);
      Timer1.Elapsed += FillGrid;
      Timer1.Enabled = true;
      // fill the grid also direct
      FillGrid(null, null);
    }

    // fill the grid
    private void FillGrid(object sender, EventArgs e)
    {
      // Row 0 is the header, so process rows start at i = 1.
      int n = datagrid.Rows.Length;
      int i = 1;
      Row r = datagrid.LastChild.ChangeType<Row>();
      foreach (System.Diagnostics.Process p in
        System.Diagnostics.Process.GetProcesses())
      {
        // Adds a row of 4 cells when there are more processes than rows.
        if (n <= i)
        {
          datagrid.AppendTag("tr");
          r = datagrid.LastChild.ChangeType<Row>();
          n += 1;
          for (int col = 0; col < 4; col++) // columns x0..3
            r.AppendTag("td");
        }

        Row r2 = datagrid.Rows[i]; // to avoid indexing
        string[] values = new string[4];
        // A process whose data cannot be read is skipped without advancing i, so the next process
        // reuses its row.
        try
        {
          values[0] = p.Id.ToString();
          values[1] = p.ProcessName;
          // under unix this is not valid
          try
          {
            values[2] = p.TotalProcessorTime.TotalSeconds.ToString();
          }
          catch
          {
            // Shown when the processor time cannot be read.
            values[2] = "****";
          }
          values[3] = p.VirtualMemorySize64.ToString();
          for (int col = 0; col < 4; col++)
            r2.Cells[col].Text = values[col];
          // After the loop i is one past the last filled row. The while below removes every row
          // from there on. With n = 10 and i = 8, it removes rows 8 and 9.
          i++;
        }
        catch
        {
        }
        p.Dispose();
      }
      // Clean up the table
      while (n > i++)
        datagrid.RemoveChild(datagrid.LastChild);
    }
  }
}
