using System;
using System.ComponentModel;
using System.Diagnostics;
using PrivoTra.Web.Serialization;

namespace PrivoTra.Web.Schedulers {
	/// <summary>
	/// The events arguments of TextEdited event.
	/// </summary>
	[JSDoc]
	public class ResourceRowTextEditedEventArgs : CancelEventArgs {
		/// <summary>
		/// Row, column and old text are fixed when the arguments are created; only NewText and
		/// Cancel can be changed by handlers.
		/// </summary>
		private readonly ResourceRow row;
		private readonly ResourceColumn column;
		private readonly string oldText;
		private string newText;

		/// <summary>
		/// Initialzes a new instance of ResourceRowTextEditedEventArgs class.
		/// </summary>
		/// <param name="row">The current row object.</param>
		/// <param name="column">The column object.</param>
		/// <param name="newText">The new value of text.</param>
		/// <param name="oldText">The old value of text.</param>
		/// <param name="cancel">Determines whether the attached operation should be canceled.</param>
		/// <exception cref="ArgumentNullException"><c>column</c> or <c>row</c> parameter is <see langword="null"/>.</exception>
		[DebuggerStepThrough]
		public ResourceRowTextEditedEventArgs( ResourceRow row, ResourceColumn column, string newText, string oldText, bool cancel ) {
			// Column is checked before row, so when both are null the exception names column.
			if( column == null ) throw new ArgumentNullException( "column" );
			if( row == null ) throw new ArgumentNullException( "row" );

			// The cancel parameter sets the starting value of Cancel, which a handler may change
			// to stop the edit.
			Cancel = cancel;
			this.column = column;
			this.row = row;
			this.newText = newText;
			this.oldText = oldText;
		}

		/// <summary>
		/// Gets the header's scheduler column object that invokes the event.
		/// </summary>
		/// <value>The <see cref="ResourceColumn">ResourceColumn</see> object.</value>
		[JSDoc]
		public ResourceColumn Column {
			[DebuggerStepThrough]
			get { return this.column; }
		}

		/// <summary>
		/// Gets the current scheduler row.
		/// </summary>
		/// <value>The <see cref="ResourceRow">ResourceRow</see> object.</value>
		[JSDoc]
		public ResourceRow Row {
			[DebuggerStepThrough]
			get { return this.row; }
		}

		/// <summary>
		/// Gets or sets the new value of the text.
		/// </summary>
		/// <value><see langword="string"/> value.</value>
		[JSDoc]
		public string NewText {
			[DebuggerStepThrough]
			get { return this.newText; }
			[DebuggerStepThrough]
			set { this.newText = value; }
		}

		/// <summary>
		/// Gets the old value of the text.
		/// </summary>
		/// <value><see langword="string"/> value.</value>
		[JSDoc]
		public string OldText {
			[DebuggerStepThrough]
			get { return this.oldText; }
		}
	}
}
