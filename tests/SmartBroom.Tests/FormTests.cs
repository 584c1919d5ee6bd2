/*
 * Drives the grid form through its controls and checks what the cells show. The helpers open and
 * show a form, find a cell button by its Y as row and X as column, click named buttons, and run
 * the Windows Forms message loop so the form's timer ticks happen on the test thread. Walk sets
 * the given timer to 1 ms and starts the walk. A second 20 ms timer then finds the form holding a
 * non-public msgbox_text field, reads that text and closes the form, which ends the wait. The
 * single-step tests first finish a whole walk, then set the timer to an hour, so a change seen
 * right after the next press comes from the press and not from a tick.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace SmartBroom.Tests
{
	public class FormTests
	{
		private static frmSmartBroom Open()
		{
			frmSmartBroom form = new frmSmartBroom();
			form.Show();
			return form;
		}

		private static ExtButton Cell(Form form, int row, int column)
		{
			// Single throws when no button or more than one has that row and column, so a missing
			// or repeated coordinate fails the test.
			return form.Controls.OfType<ExtButton>().Single(b => b.Y == row && b.X == column);
		}

		private static void Press(Form form, string name)
		{
			((Button)form.Controls.Find(name, false)[0]).PerformClick();
		}

		// Runs a walk on the form's own timer and returns the text of the message box that ends it.
		private static string Walk(frmSmartBroom form, string button, Timer walkTimer)
		{
			string message = null;
			Timer closer = new Timer();
			closer.Interval = 20;
			closer.Tick += delegate
			{
				// OpenForms is copied into an ArrayList first because closing a form changes that
				// collection during the loop.
				foreach(Form open in new ArrayList(Application.OpenForms))
				{
					// Any form whose type declares an instance field named msgbox_text counts as
					// the message box; every other form is skipped.
					FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
					if(text != null)
					{
						message = (string)text.GetValue(open);
						open.Close();
					}
				}
			};
			closer.Start();
			walkTimer.Interval = 1;
			Press(form, button);
			// The one-minute deadline keeps a walk that never shows a message from hanging the
			// test; the NotNull check then fails it.
			DateTime deadline = DateTime.Now.AddMinutes(1);
			while(message == null && DateTime.Now < deadline)
				Application.DoEvents();
			closer.Stop();
			Assert.NotNull(message);
			return message;
		}

		private static void Pump(int milliseconds)
		{
			DateTime until = DateTime.Now.AddMilliseconds(milliseconds);
			while(DateTime.Now < until)
				Application.DoEvents();
		}

		private static int Value(Form form, int row, int column)
		{
			// This throws FormatException on an obstacle cell, whose text is "-".
			return int.Parse(Cell(form, row, column).Text);
		}

		[Fact]
		public void StartShowsTheGridOfZerosAndTheButtons()
		{
			using(frmSmartBroom form = Open())
			{
				Assert.Equal(100, form.Controls.OfType<ExtButton>().Count(b => b.Text == "0"));
				foreach(string name in new[] { "BtnReset", "BtnLapKernelFour", "BtnLapKernelEight" })
					Assert.Single(form.Controls.Find(name, false));
			}
		}

		[Fact]
		public void ClickTogglesAnObstacle()
		{
			using(frmSmartBroom form = Open())
			{
				Cell(form, 3, 7).PerformClick();
				Assert.Equal("-", Cell(form, 3, 7).Text);
				Cell(form, 3, 7).PerformClick();
				Assert.Equal("0", Cell(form, 3, 7).Text);
			}
		}

		[Fact]
		public void EightNeighbourWalkCleansEveryFreeCell()
		{
			using(frmSmartBroom form = Open())
			{
				Cell(form, 4, 4).PerformClick();
				Cell(form, 5, 2).PerformClick();
				Assert.StartsWith("Average Cleaning Rate ", Walk(form, "BtnLapKernelEight", form.timer1));
				Assert.False(form.timer1.Enabled);
				Assert.Equal(new[] { "-", "-" }, new[] { Cell(form, 4, 4).Text, Cell(form, 5, 2).Text });
				// The two obstacles leave 98 of the 100 cells free, and each of them must show a
				// count above zero.
				Assert.Equal(98, form.Controls.OfType<ExtButton>().Count(b => b.Text != "-" && int.Parse(b.Text) > 0));
			}
		}

		[Fact]
		public void FourNeighbourWalkAveragesEveryFreeCell()
		{
			using(frmSmartBroom form = Open())
			{
				Cell(form, 6, 4).PerformClick();
				Cell(form, 8, 5).PerformClick();
				Cell(form, 9, 3).PerformClick();
				Assert.Equal("Average Cleaning Rate 2", Walk(form, "BtnLapKernelFour", form.timer2));
				Assert.False(form.timer2.Enabled);
				// The three obstacles leave 97 free cells, all of which must be counted.
				Assert.Equal(97, form.Controls.OfType<ExtButton>().Count(b => b.Text != "-" && int.Parse(b.Text) > 0));
			}
		}

		[Fact]
		public void AWalledInRobotStaysOnItsCell()
		{
			using(frmSmartBroom form = Open())
			{
				form.timer1.Interval = 1;
				form.timer2.Interval = 1;
				Cell(form, 0, 1).PerformClick();
				Cell(form, 1, 0).PerformClick();
				// With (0,1) and (1,0) blocked, (0,0) has no free four-neighbour, and once (1,1)
				// is blocked it has no free eight-neighbour either, so after both walks the cell
				// still reads 1 and keeps image index 0.
				Press(form, "BtnLapKernelFour");
				Pump(100);
				Cell(form, 1, 1).PerformClick();
				Press(form, "BtnLapKernelEight");
				Pump(100);
				Assert.Equal("1", Cell(form, 0, 0).Text);
				Assert.Equal(0, Cell(form, 0, 0).ImageIndex);
			}
		}

		[Fact]
		public void ResetStopsTheWalkAndClearsEveryCell()
		{
			using(frmSmartBroom form = Open())
			{
				Cell(form, 2, 2).PerformClick();
				form.timer1.Interval = 1;
				Press(form, "BtnLapKernelEight");
				Pump(300);
				// Reset comes mid-walk; no timer may still run, and only the main form may stay
				// open, so no message box was shown.
				Press(form, "BtnReset");
				Pump(300);
				Assert.False(form.timer1.Enabled || form.timer2.Enabled);
				Assert.Equal(100, form.Controls.OfType<ExtButton>().Count(b => b.Text == "0"));
				Assert.Single(Application.OpenForms.Cast<Form>());
			}
		}

		[Fact]
		public void FirstStepAveragesFreeNeighboursAndMovesToTheLowest()
		{
			using(frmSmartBroom form = Open())
			{
				Walk(form, "BtnLapKernelEight", form.timer1);
				form.timer1.Interval = 3600000;
				// A second click clears the obstacle back to 0, the lowest value around (0, 0).
				Cell(form, 0, 1).PerformClick();
				Cell(form, 0, 1).PerformClick();
				Cell(form, 1, 1).PerformClick();
				int below = Value(form, 1, 0);
				Press(form, "BtnLapKernelEight");
				// The free neighbours are the cleared (0,1) at 0 and (1,0); with below = 5 the
				// expected value is (0 + 5) / 2 + 1 = 3, and image index 0 moves onto (0,1).
				Assert.Equal(below / 2 + 1, Value(form, 0, 0));
				Assert.Equal(0, Cell(form, 0, 1).ImageIndex);
				Assert.Equal(1, Cell(form, 0, 0).ImageIndex);
			}
		}

		[Fact]
		public void FourNeighbourStepNeverGoesDiagonally()
		{
			using(frmSmartBroom form = Open())
			{
				Walk(form, "BtnLapKernelFour", form.timer2);
				form.timer2.Interval = 3600000;
				Cell(form, 1, 1).PerformClick();
				Cell(form, 1, 1).PerformClick();
				int right = Value(form, 0, 1), below = Value(form, 1, 0);
				Press(form, "BtnLapKernelFour");
				// The diagonal (1,1) is cleared to 0 but must be ignored: with right = 4 and below
				// = 7 the expected value is 11 / 2 + 1 = 6.
				Assert.Equal((right + below) / 2 + 1, Value(form, 0, 0));
				Assert.Equal(2, Cell(form, 1, 1).ImageIndex);
			}
		}
	}
}
