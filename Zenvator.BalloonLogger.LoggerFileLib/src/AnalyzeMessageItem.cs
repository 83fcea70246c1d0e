using System;
using System.Drawing;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
  /// <summary>
  /// Items for storing analyzer messages
  /// </summary>
  public class AnalyzeMessageItem : IComparable
  {
    string text;
    AnalyzeMessageType type;

    /// <summary>
    /// Creates message item
    /// </summary>
    /// <param name="text">message text</param>
    /// <param name="type">type of message</param>
    public AnalyzeMessageItem(string text, AnalyzeMessageType type)
    {
      this.text = text;
      this.type = type;
    }

    /// <summary>
    /// Brush for drawing message item
    /// </summary>
    public Brush Brush
    {
      get
      {
        // Unknown types draw red here, while Color below falls back to black.
        switch (this.type)
        {
          case AnalyzeMessageType.Error:
						return Brushes.Red;

          case AnalyzeMessageType.Ok:
						return Brushes.Green;

          case AnalyzeMessageType.Warning:
						return Brushes.Orange;

          default:
						return Brushes.Red;
				}
			}
		}


		public Color Color
		{
			get
			{
				switch (this.type)
				{
					case AnalyzeMessageType.Error:
						return Color.Red;

					case AnalyzeMessageType.Ok:
						return Color.Green;

					case AnalyzeMessageType.Warning:
						return Color.Orange;

					default:
						return Color.Black;
				}
			}
		}


    /// <summary>
    /// Message text
    /// </summary>
    public override string ToString()
    {
      return text;
    }


    /// <summary>
    /// Orders Ok &lt; Warning &lt; Error, then by text within one type.
    /// </summary>
    public int CompareTo(object obj)
    {
      if (obj is AnalyzeMessageItem)
      {
        AnalyzeMessageItem other = (AnalyzeMessageItem)obj;
        if (other.type == this.type)
        {
          return this.text.CompareTo(other.text);
        }
        else
        {
          if (this.type == AnalyzeMessageType.Error) { return 1; }
          else if (this.type == AnalyzeMessageType.Warning && other.type == AnalyzeMessageType.Ok) { return 1; }
          else { return -1; }
        }
      }
      else
      {
				throw new ArgumentException("obj is not MessageItem");
      }
		}


		public AnalyzeMessageType MessageType
		{
			get { return this.type; }
		}


    public string MessageText
    {
      get { return this.text; }
    }
  }
}
