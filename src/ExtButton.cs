/*
 * Windows Forms button that stores two extra integers, X and Y, with plain get and set.
 */
using System.Windows.Forms;

namespace SmartBroom
{
	public class ExtButton : Button
	{
		private int m_X,m_Y;

		public ExtButton()
		{
		}

		public int X
		{
			get{return m_X;}
			set{m_X = value;}
		}

		public int Y
		{
			get{return m_Y;}
			set{m_Y = value;}
		}

	}
}
