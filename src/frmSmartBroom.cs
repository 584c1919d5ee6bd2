/*
 * Runs a cleaning-robot walk over a 10 by 10 grid of buttons. Each button has a matching row in
 * the DataTable dt that holds its coordinates, its value V and the button itself. Clicking a cell
 * toggles it between obstacle (V = -1) and unvisited (V = 0). Each Laplacian button restarts at
 * cell (0,0), takes one step at once, then starts a timer whose ticks repeat the step. A step
 * gives the current cell the average of its usable neighbours' V plus one and moves the marker to
 * the lowest-valued neighbour. curX and curY carry the position between the click and tick
 * handlers, and the walk ends when no cell has V = 0.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Configuration;
using System.Data;


namespace SmartBroom
{
	public class frmSmartBroom : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// One row per grid cell, and the only store of cell state; every lookup goes through a
		/// DataView filter.
		/// </summary>
		private DataTable dt = new DataTable();
		private DataTable dt_grid = new DataTable();
		/// <summary>
		/// Current cell, given in the table's X and Y columns, which hold the button's row and then
		/// its column.
		/// </summary>
		private int curX,curY;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Button BtnReset;
        private System.Windows.Forms.Button BtnLapKernelFour;
        private System.Windows.Forms.Button BtnLapKernelEight;
		public System.Windows.Forms.Timer timer2;
		public System.Windows.Forms.Timer timer1;

		public frmSmartBroom()
		{
            InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Timer switches and intervals come from the application config, and the image list comes
        /// from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Configuration.AppSettingsReader configurationAppSettings = new System.Configuration.AppSettingsReader();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmSmartBroom));
            this.BtnLapKernelFour = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.BtnReset = new System.Windows.Forms.Button();
            this.BtnLapKernelEight = new System.Windows.Forms.Button();
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // BtnLapKernelFour
            // 
            this.BtnLapKernelFour.Location = new System.Drawing.Point(792, 88);
            this.BtnLapKernelFour.Name = "BtnLapKernelFour";
            this.BtnLapKernelFour.Size = new System.Drawing.Size(104, 64);
            this.BtnLapKernelFour.TabIndex = 0;
            this.BtnLapKernelFour.Text = "Laplacian Kernel 4-Neighbour";
            this.BtnLapKernelFour.Click += new System.EventHandler(this.BtnLapKernelFour_Click);
            // 
            // timer1
            // 
            this.timer1.Enabled = ((bool)(configurationAppSettings.GetValue("timer1.Enabled", typeof(bool))));
            this.timer1.Interval = ((int)(configurationAppSettings.GetValue("timer1.Interval", typeof(int))));
            this.timer1.Tick += new System.EventHandler(this.timer1_tick);
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(40, 40);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // BtnReset
            // 
            this.BtnReset.Location = new System.Drawing.Point(792, 40);
            this.BtnReset.Name = "BtnReset";
            this.BtnReset.Size = new System.Drawing.Size(104, 40);
            this.BtnReset.TabIndex = 1;
            this.BtnReset.Text = "Reset";
            this.BtnReset.Click += new System.EventHandler(this.BtnReset_Click);
            // 
            // BtnLapKernelEight
            // 
            this.BtnLapKernelEight.Location = new System.Drawing.Point(792, 160);
            this.BtnLapKernelEight.Name = "BtnLapKernelEight";
            this.BtnLapKernelEight.Size = new System.Drawing.Size(104, 64);
            this.BtnLapKernelEight.TabIndex = 2;
            this.BtnLapKernelEight.Text = "Laplacian Kernel 8-Neighbour";
            this.BtnLapKernelEight.Click += new System.EventHandler(this.BtnLapKernelEight_Click);
            // 
            // timer2
            // 
            this.timer2.Enabled = ((bool)(configurationAppSettings.GetValue("timer2.Enabled", typeof(bool))));
            this.timer2.Interval = ((int)(configurationAppSettings.GetValue("timer2.Interval", typeof(int))));
            this.timer2.Tick += new System.EventHandler(this.timer2_tick);
            // 
            // frmSmartBroom
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(936, 637);
            this.Controls.Add(this.BtnLapKernelEight);
            this.Controls.Add(this.BtnReset);
            this.Controls.Add(this.BtnLapKernelFour);
            this.Name = "frmSmartBroom";
            this.Text = "SmartBroom";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.frmSmartBroom_Load);
            this.ResumeLayout(false);

        }
		[STAThread]
		static void Main() 
		{
			Application.Run(new frmSmartBroom());
		}

		/// <summary>
		/// The columns must exist before the loop adds rows. V starts at 0, so every cell begins
		/// unvisited.
		/// </summary>
		private void frmSmartBroom_Load(object sender, System.EventArgs e)
		{
			dt.Columns.Add("ID",System.Type.GetType("System.Int16"));
			dt.Columns.Add("X",System.Type.GetType("System.Int16"));
			dt.Columns.Add("Y",System.Type.GetType("System.Int16"));
			dt.Columns.Add("V",System.Type.GetType("System.Int16"));
			dt.Columns.Add("OBJ",System.Type.GetType("System.Object"));
			int Xco,Yco;
			for(int j = 0;j<10;j++)
			{
				for(int i = 0;i<10;i++)
				{
					ExtButton bt = new ExtButton();
					bt.Width = 65;
					bt.Height = 65;
					System.Data.DataRow dr;
					Xco = (65*i)+30;
					Yco = (65*j)+30;
					bt.X = i;
					bt.Y = j;
					this.Controls.Add(bt);
					bt.Location = new Point(Xco,Yco);
					bt.BackColor = Color.White;
					bt.ImageList = imageList1;
					bt.ImageIndex = 2;
					bt.ImageAlign = ContentAlignment.MiddleCenter;
					bt.Text = "0";
					bt.TextAlign = ContentAlignment.MiddleRight;
					bt.Click += new EventHandler(bt_Click);

					dr = dt.NewRow();

					// IDs are j*20+i, which stay unique because i is below 20. Cell j=2, i=3 gets
					// 43, and BtnReset_Click uses the same formula to find it.
					dr["ID"] = (j*20)+i;
					// The table's X holds the row j and its Y holds the column i, the reverse of
					// the button's own X and Y.
					dr["X"] = j;
					dr["Y"] = i;
					dr["V"] = 0;
					dr["OBJ"] = bt;
					dt.Rows.Add(dr);
                    
				}
			}
		}

		private void bt_Click(object sender, System.EventArgs e)
		{
			ExtButton btn = (ExtButton)sender;
			int X,Y;
			X = btn.X;
			Y = btn.Y;
			// Swaps the button's X and Y back to the table's naming to find the row. Column index
			// 3 below is V.
			DataView dv = new DataView(dt,"X="+Y+" And Y="+X,"",DataViewRowState.CurrentRows);
			string stro = dv[0]["V"].ToString();
			int count = Convert.ToInt16(stro);
			// Any open cell, visited or not, becomes an obstacle, and an obstacle becomes
			// unvisited again.
			if(count != -1)
			{
				dv[0][3] = -1;
				Random r = new Random();
				// Picks one of images 3 to 6, since the upper bound of Next is exclusive.
				btn.ImageIndex = r.Next(3,7);
				btn.Text = "-";
			}
			else
			{
				dv[0][3] = 0;
				btn.Text = "0";
				btn.ImageIndex = 2;
			}
		}
		/// <summary>
		/// Restarts from (0,0) and takes one 8-neighbour step at once. It then stops timer2 and
		/// hands further steps to timer1.
		/// </summary>
		private void BtnLapKernelEight_Click(object sender, System.EventArgs e)
		{
			int r1 = 0,r2 = 0;
			int min = 0;
			curX = 0;
			curY = 0;
			if(AnyNonVisited())
			{
				int avg = 0,count = 0;
				int tempC;
				int i,j;
				int avgC = 0;
				min = 100;			
				// A neighbour must be strictly below the running min to win, so on a tie the first
				// one scanned is kept.
				for(i = -1;i<2;i++)
				{
					for(j = -1;j<2;j++)
					{
						if(i!=0 || j!=0)
						{
							// Off-grid cells and obstacles both return -1 and are skipped.
							tempC = FindValue(curX+i,curY+j);
							if(tempC != -1)
							{
								if(min > tempC)
								{
									min = tempC;
									r1 = curX+i;
									r2 = curY+j;
								}

								avg = avg + tempC;
								count++;
							}
						}
					}
				}
				// Integer division, plus one: neighbours 2, 3 and 4 give 9/3+1 = 4. If every
				// neighbour is an obstacle or off-grid, count is zero and the robot stays put.
				avgC = (count == 0 ? 0 : avg/count)+1;
				// A positive value marks the cell as visited, which lets AnyNonVisited eventually
				// return false.
				addNewValue(curX,curY,avgC);
				markTheNode(curX,curY,false);
				curX = r1;
				curY = r2;
				markTheNode(r1,r2,true);
			}	
			timer2.Stop();
			timer1.Enabled = true;
			timer1.Start();
		}

		/// <summary>
		/// Works like the 8-neighbour start, but only the four edge neighbours count and timer2
		/// takes over.
		/// </summary>
		private void BtnLapKernelFour_Click(object sender, System.EventArgs e)
		{
			int r1 = 0,r2 = 0;
			int min = 0;
			curX = 0;
			curY = 0;
			if(AnyNonVisited())
			{
				int avg = 0,count = 0;
				int tempC;
				int i,j;
				int avgC = 0;
				min = 100;
				j=0;
				for(i = -1;i<2;i++)
				{					
						if(i!=0)
						{
							tempC = FindValue(curX+i,curY+j);
							if(tempC != -1)
							{
								if(min > tempC)
								{
									min = tempC;
									r1 = curX+i;
									r2 = curY+j;
								}

								avg = avg + tempC;
								count++;
							}
						}
					
				}
				// This pass covers the two neighbours along Y; the loop above covered the two
				// along X.
				i=0;
				for(j = -1;j<2;j++)
				{					
					if(j!=0)
					{
						tempC = FindValue(curX+i,curY+j);
						if(tempC != -1)
						{
							if(min > tempC)
							{
								min = tempC;
								r1 = curX+i;
								r2 = curY+j;
							}

							avg = avg + tempC;
							count++;
						}
					}					
				}
				avgC = (count == 0 ? 0 : avg/count)+1;
				addNewValue(curX,curY,avgC);
				markTheNode(curX,curY,false);
				curX = r1;
				curY = r2;
				markTheNode(r1,r2,true);
			}	
			timer1.Stop();
			timer2.Enabled = true;
			timer2.Start();
		}
		/// <summary>
		/// Cells with -1 (obstacles) or a positive value (visited) do not count as unvisited.
		/// </summary>
		private bool AnyNonVisited()
		{			
			DataView dv = new DataView(dt,"V=0","",DataViewRowState.CurrentRows);
			if(dv.Count==0)
				return false;
			else
				return true;
		}

		/// <summary>
		/// Averages V over the non-obstacle cells with integer division, then adds one. For
		/// example, 99 cells summing 250 give 2 + 1 = 3.
		/// </summary>
		private int avgCleanninRate()
		{
			DataView dv = new DataView(dt,"V<>-1","",DataViewRowState.CurrentRows);
			int i,count;
			int avg=0,avgC;
			count = dv.Count;
			for(i = 0;i<count;i++)
			{
				int tempC;
				tempC = Convert.ToInt16(dv[i]["V"]);
				avg = avg+tempC;
			}
			avgC = (avg/count)+1;
			return avgC;
		}
	    /// <summary>
	    /// Returns the cell's V, or -1 when no row matches, so coordinates off the grid are treated
	    /// like obstacles.
	    /// </summary>
	    private int FindValue(int X,int Y)
		{
			DataView dv;
			int tempC=-1;
			dv = new DataView(dt,"X="+X.ToString()+" And Y="+Y.ToString(),"",DataViewRowState.CurrentRows);
			if(dv.Count!=0)
			{
				string s1 = dv[0]["V"].ToString();
				tempC = Convert.ToInt16(s1);			
			}
			return tempC;

		}

		/// <summary>
		/// Expects an on-grid cell, and writes the value to both the table and the button caption.
		/// </summary>
		private void addNewValue(int X,int Y,int avg)
		{
			DataView dv = new DataView(dt,"X="+X.ToString()+" And Y="+Y.ToString(),"",DataViewRowState.CurrentRows);
			dv[0]["V"] = avg;
			ExtButton ebt;
			ebt = (ExtButton)dv[0]["OBJ"];
			ebt.Text = avg.ToString();
		}
		/// <summary>
		/// Image 0 marks the robot's cell and image 1 a cell it has left.
		/// </summary>
		private void markTheNode(int X,int Y,bool Mark)
		{
			DataView dv = new DataView(dt,"X="+X.ToString()+" And Y="+Y.ToString(),"",DataViewRowState.CurrentRows);
			ExtButton ebt;
			ebt = (ExtButton)dv[0]["OBJ"];
			if(Mark)
				ebt.ImageIndex=0;
			else
				ebt.ImageIndex=1;
		}

		/// <summary>
		/// Each tick takes one 8-neighbour step from curX, curY. Once no cell is unvisited, the
		/// timer stops itself and reports the average.
		/// </summary>
		private void timer1_tick(object sender, System.EventArgs e)
		{
			int r1 = 0,r2 = 0;
			int min = 0;
			if(AnyNonVisited())
			{
				int avg = 0,count = 0;
				int tempC;
				int i,j;
				int avgC = 0;
				min = 100;			
				for(i = -1;i<2;i++)
				{
					for(j = -1;j<2;j++)
					{
						if(i!=0 || j!=0)
						{
							tempC = FindValue(curX+i,curY+j);
							if(tempC != -1)
							{
								if(min > tempC)
								{
									min = tempC;
									r1 = curX+i;
									r2 = curY+j;
								}

								avg = avg + tempC;
								count++;
							}
						}
					}
				}
				avgC = (count == 0 ? 0 : avg/count)+1;
				addNewValue(curX,curY,avgC);
				markTheNode(curX,curY,false);
				curX = r1;
				curY = r2;
				markTheNode(r1,r2,true);
			}
			else
			{				
				int avgC = avgCleanninRate();
				timer1.Stop(); 
				timer1.Enabled = false;
				MessageBox.Show("Average Cleaning Rate "+avgC.ToString());
			}

		}

		/// <summary>
		/// Stops both walks and returns every cell, obstacles included, to V = 0 with the default
		/// image. curX and curY are left as they are, since each start button resets them.
		/// </summary>
		private void BtnReset_Click(object sender, System.EventArgs e)
		{
			timer1.Stop();
            timer2.Stop();
            int i,j;	
			for(j = 0;j<10;j++)
			{
				for(i = 0;i<10;i++)
				{
					int id = (j*20)+i;
					DataView dv = new DataView(dt,"ID="+id.ToString(),"",DataViewRowState.CurrentRows);
					ExtButton btn;
					btn = (ExtButton)dv[0]["OBJ"];
					dv[0]["V"] = 0;
					btn.ImageIndex = 2;
					btn.ImageAlign = ContentAlignment.MiddleCenter;
					btn.Text = "0";
					btn.TextAlign = ContentAlignment.MiddleRight;
				}
			}
		}

		/// <summary>
		/// The 4-neighbour counterpart of timer1_tick, started by BtnLapKernelFour_Click.
		/// </summary>
		private void timer2_tick(object sender, System.EventArgs e)
		{
			int r1 = 0,r2 = 0;
			int min = 0;
			if(AnyNonVisited())
			{
				int avg = 0,count = 0;
				int tempC;
				int i,j;
				int avgC = 0;
				min = 100;
				j=0;
				for(i = -1;i<2;i++)
				{					
					if(i!=0)
					{
						tempC = FindValue(curX+i,curY+j);
						if(tempC != -1)
						{
							if(min > tempC)
							{
								min = tempC;
								r1 = curX+i;
								r2 = curY+j;
							}

							avg = avg + tempC;
							count++;
						}
					}					
				}
				i=0;
				for(j = -1;j<2;j++)
				{					
					if(j!=0)
					{
						tempC = FindValue(curX+i,curY+j);
						if(tempC != -1)
						{
							if(min > tempC)
							{
								min = tempC;
								r1 = curX+i;
								r2 = curY+j;
							}

							avg = avg + tempC;
							count++;
						}
					}					
				}
				avgC = (count == 0 ? 0 : avg/count)+1;
				addNewValue(curX,curY,avgC);
				markTheNode(curX,curY,false);
				curX = r1;
				curY = r2;
				markTheNode(r1,r2,true);
			}
			else
			{				
				int avgC = avgCleanninRate();
				timer2.Stop(); 
				timer2.Enabled = false;
				MessageBox.Show("Average Cleaning Rate "+avgC.ToString());
			}
		}
	}
}
