/*
 * Records named timestamps in the order they are added, starting with one the constructor adds,
 * and reports them as a tab-separated text table or a collapsible HTML table. Times come from
 * DateTime.Now ticks and are shown in milliseconds. Each row gives the time since the start, the
 * encoded text, the time since the previous stamp, and a fourth column whose meaning differs
 * between the two reports.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using MelriNor.Xml;

namespace CommonTypes.Feedback
{
	public class Timer
	{
		protected List<ts> timestamps = new List<ts>();

		protected class ts
		{
			internal long time;
			internal int id;
			internal string text;

			internal ts(int id, string text)
			{
				this.id = id;
				this.text = text;
				// The time is taken when the stamp is created, so each stamp keeps the moment
				// TimeStamp or the constructor ran.
				this.time = DateTime.Now.Ticks;
			}
		}

		public Timer()
		{
			//-- Start time.
			timestamps.Add(new ts(-1, "Timer"));
		}

		public void TimeStamp(string text)
		{
			timestamps.Add(new ts(0, text));
		}

		public void TimeStamp(int ID, string text)
		{
			timestamps.Add(new ts(ID, text));
		}

		public long totalTime
		{
			get
			{
				if (timestamps.Count > 0)
				{
					// Ticks are 100 ns, so dividing by 10000 gives milliseconds from the first
					// stamp to the last; with only the constructor's stamp the result is 0.
					return (timestamps[timestamps.Count - 1].time - timestamps[0].time) / 10000;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// De timer in plaintext
		/// </summary>
		public string timerText
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("\r\n");
				if (timestamps.Count > 0)
				{
					for (int i = 0; i < timestamps.Count; i++)
					{
						long time = (timestamps[i].time - timestamps[0].time) / 10000;

						long delta = 0;
						if (i > 0)
						{
							delta = (timestamps[i].time - timestamps[i - 1].time) / 10000;
						}

                        long deltatotal = -1;

                        // The fourth text column repeats this overall elapsed time on every row.
                        deltatotal = (timestamps[timestamps.Count - 1].time - timestamps[0].time) / 10000;


						sb.Append(time.ToString(CultureInfo.InvariantCulture) + "\t" + Utils.EncodeValue(timestamps[i].text) + "\t" + delta.ToString(CultureInfo.InvariantCulture) + "\t" + (deltatotal >= 0 ? deltatotal.ToString(CultureInfo.InvariantCulture) : "") + "\r\n");
					}
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// De timer in html
		/// </summary>
		public string TimerHtml
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				if (timestamps.Count > 0)
				{
					// The box starts shrunk to 10px; a click toggles between full size and the
					// shrunk box.
					sb.Append("<div class='timestamps' style='height:10px;width: 10px;' onclick='if(this.style.height==\"10px\"){this.style.height=\"\";this.style.width=\"\";}else{this.style.height=\"10px\";this.style.width=\"10px\";}'><table border='1' cellspacing='0'>");
					for (int i = 0; i < timestamps.Count; i++)
					{
						long time = (timestamps[i].time - timestamps[0].time) / 10000;

						long delta = 0;
						if (i > 0)
						{
							delta = (timestamps[i].time - timestamps[i - 1].time) / 10000;
						}

						long deltatotal = -1;

						// The downward loop keeps its last match, which gives the time since the
						// earliest earlier stamp with the same id. Stamps at 0 ms (id -1), 5 ms
						// and 12 ms (both id 0) leave the 5 ms row blank and show 7 on the 12 ms
						// row.
						for (int j = i - 1; j >= 0; j--)
						{
							if (timestamps[j].id == timestamps[i].id)
							{
								deltatotal = (timestamps[i].time - timestamps[j].time) / 10000;
							}
						}

						// The first row shows the total elapsed time instead.
						if (i == 0)
						{
							deltatotal = (timestamps[timestamps.Count - 1].time - timestamps[0].time) / 10000;
						}

						sb.Append("<tr><td align='right'>" + time.ToString(CultureInfo.InvariantCulture) + "</td><td>" + Utils.EncodeValue(timestamps[i].text) + "</td><td align='right'>" + delta.ToString(CultureInfo.InvariantCulture) + "</td><td align='right'>" + (deltatotal >= 0 ? deltatotal.ToString(CultureInfo.InvariantCulture) : "&nbsp;") + "</td></tr>");
					}
					sb.Append("</table></div>");
				}
				return sb.ToString();
			}
		}
	}
}
