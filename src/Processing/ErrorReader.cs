/*
 * Turns an exception and its chain of inner exceptions into an XML report whose root is typed
 * "ERROR". Read builds a fresh private instance, then writes one "Errors" row holding a "Summary"
 * row with numbered messages, followed by one numbered "Error" row per exception with its type and
 * readable property values. Both passes walk the same chain, so the numbers match across them.
 */
using System;
using System.Xml;

namespace Evnovio.DealAxis.Client.Processing
{
	/// <summary>
	/// Reads the exceptions.
	/// </summary>
	public class ErrorReader
	{
		/// <summary>
		/// Holds the single document one report is written into; Read creates a new instance per
		/// call so reports never share a document.
		/// </summary>
		private XmlInfoWriter m_writer = null;

		/// <summary>
		/// Initialises a new instance of the ErrorReader.
		/// </summary>
		private ErrorReader()
		{
			m_writer = new XmlInfoWriter("ERROR");
		}

		/// <summary>
		/// Parses the exception.
		/// </summary>
		/// <param name="p_exception">The exception to check.</param>
		/// <returns>XmlDocument containing all details on the exception.</returns>
		public static XmlDocument Read(Exception p_exception)
		{
			ErrorReader errorReader = new ErrorReader();

			errorReader.ReadException(p_exception);

			return errorReader.ResultsDocument;
		}
		
		private XmlDocument ResultsDocument
		{
			get { return this.m_writer.ResultsDocument; }
		}

		private void ReadException(Exception p_exception)
		{
			XmlNode node = this.m_writer.CreateRowNode(null, "Errors");

			ReadSummaryDetails(node, p_exception);
			ReadExceptionDetails(node, p_exception);
		}
		
		private void ReadSummaryDetails(XmlNode p_errorsNode, Exception p_exception)
		{
			int count = 0;
			XmlNode node = this.m_writer.CreateRowNode(p_errorsNode, "Summary");

			// Walks from outermost to innermost; an exception with one inner exception yields
			// Message1 for the outer and Message2 for the inner.
			for (Exception exception = p_exception; exception != null; exception = exception.InnerException)
			{
				count++;
				this.m_writer.CreateFieldNode(node, "Message" + count.ToString(), exception.Message);
			}
		}

		private void ReadExceptionDetails(XmlNode p_errorsNode, Exception p_exception)
		{
			int count = 0;

			for (Exception exception = p_exception; exception != null; exception = exception.InnerException)
			{
				// Pre-increment starts numbering at 1, so Error2 describes the same exception as
				// Message2 in the summary.
				ReadSingleException(p_errorsNode, exception, ++count);
			}
		}
		
		private void ReadSingleException(XmlNode p_errorsNode, Exception p_exception, int p_count)
		{
			XmlNode node = this.m_writer.CreateRowNode(p_errorsNode, "Error" + p_count.ToString());

			this.m_writer.CreateFieldNode(node, "Type", p_exception.GetType().Name);

			System.Collections.Specialized.NameValueCollection properties = Evnovio.DealAxis.Client.Processing.ObjectReader.ReadProperties(p_exception);
			foreach (string key in properties.Keys)
			{
				// ReadProperties omits null and throwing properties; a key holding several values
				// comes back from the indexer joined with commas.
				this.m_writer.CreateFieldNode(node, key, properties[key].Trim());
			}
		}
	}
}
