/*
 * Declares the shapes of bus and annotation data: an element carries start and stop indexes, raw
 * and descrambled values, display text, a color index and a direction, while a segment is a
 * titled, ordered row of such elements with its own shape, display format, colors and associated
 * waveform string.
 */
using System.Collections;
using System.Windows.Forms;
using System.Drawing;

namespace AppFramworkComponents
{
	#region Interface to handle Bus annotation
	public enum BusAnnoType
	{
		BUS_8B10B,
		BUS_DESC,
		ANNO_INT,
		ANNO_DESC,
		OTHER
	};
	public interface IBusElement
	{
		int Data_10BitValue
		{
			get;
			set;
		}
		int Data_DeScrambledValue
		{
			get;
			set;
		}
		byte ColorIndex
		{
			get;
			set;
		}
		bool IsRightDirected
		{
			get;
			set;
		}
		double StartIndex
		{
			get;
			set;
		}
		double StopIndex
		{
			get;
			set;
		}
		string Data
		{
			get;
			set;
		}
		/// <summary>
		/// Returns a non-generic ArrayList, so callers must cast each item themselves.
		/// </summary>
		ArrayList GetResultTableArray();
	}

	public enum BusShape
	{
		RECTANGLE,
		ROUNDED_RECTANGLE,
		PENTAGON
	};

	public enum BusDisplayFormat
	{
		HEXA_DECIMAL,
		DECIMAL,
		BINARY,
		KorD_Words,
		Custom
	};
	public interface IBusSegment	// common inteface for Bus & annotaiton Bus.
	{
		string Title
		{
			get;
			set;
		}
		BusShape Bus_Shape
		{
			get;
			set;
		}
		string AssociatedWfm
		{
			get;
			set;
		}
		int Order
		{
			get;
			set;
		}
		Color BackColor
		{
			get;
			set;
		}
		Color ForeColor
		{
			get;
			set;
		}
		Color SelectColor
		{
			get;
			set;
		}
		BusDisplayFormat DisplayFormat
		{
			get;
			set;
		}

		long GetRowIndex(double index);
		void AddBusElement(IBusElement obj);
		IBusElement GetBusElement(int index);
		IBusElement GetBusElementIndexes(int index);
		int GetTotalElements();
		bool WriteLastChunck();
	}
	#endregion
}
