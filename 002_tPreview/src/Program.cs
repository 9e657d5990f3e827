using System;
using System.Windows.Forms;

namespace tPreview
{
	static class Program
	{
		/// <summary>
		/// 해당 응용 프로그램의 주 진입점입니다.
		/// </summary>
		[MTAThread]
		static void Main()
		{
			System.Windows.Forms.Application.Run(new Form1());
		}
	}
}
