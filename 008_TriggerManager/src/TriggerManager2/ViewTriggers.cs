/*
 * Shows a form that lists the stored triggers for one event type chosen in a combo box and lets
 * the user edit or delete them. Every trigger is read through a PropertyManagerInterface
 * connection that is opened in the constructor and closed in Dispose, using paths of the form
 * Events/byCommand/<event ID>/TriggerN/<key>. FillTriggerList scans Trigger1, Trigger2 and onward,
 * and InsertTriggerIntoList turns each matching trigger into a row whose Tag is a TriggerData.
 * Delete removes a trigger and then moves the highest-numbered one into the gap, so the numbering
 * has no holes. Edit hands the selected row's values to an EditTrigger dialog and reloads the list
 * when the dialog closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TriggerManager2
{
	/// <summary>
	/// Lists the stored triggers for an event type and lets the user edit or delete them.
	/// </summary>
	public class ViewTriggers : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ComboBox comboViewTriggerType;
        private System.Windows.Forms.ListView listViewTriggers;
        private System.Windows.Forms.Button buttonEdit;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Button buttonDone;
        /// <summary>
        /// Property connection shared by every read, write and delete on this form. It stays open
        /// from the constructor until Dispose.
        /// </summary>
        private PropertyManagerInterface pm;
        /// <summary>
        /// Form size as of the last Resize. ViewTriggers_Resize moves the controls by the
        /// difference from this size.
        /// </summary>
        private int _nWidth;
        private int _nHeight;


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

		public ViewTriggers()
		{
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Record the starting size before any Resize event can run, so the first resize is
            // measured from the real start size.
            _nWidth = Width;
            _nHeight = Height;
            HandleButtons();

            // The combo starts with no selection, so the list stays empty until the user picks an
            // event type.
            comboViewTriggerType.Items.AddRange( Trigger.GetEventNames(Trigger.ObjectTypes.OBJECTTYPE_UKNOWN) );

            CenterToParent();

            pm = new PropertyManagerInterface();
            pm.openConnection();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            // Closes the connection that the constructor opened. This runs before the designer
            // components are disposed.
            pm.closeConnection();
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.comboViewTriggerType = new System.Windows.Forms.ComboBox();
            this.listViewTriggers = new System.Windows.Forms.ListView();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonDone = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // comboViewTriggerType
            // 
            this.comboViewTriggerType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboViewTriggerType.Location = new System.Drawing.Point(16, 16);
            this.comboViewTriggerType.MaxDropDownItems = 10;
            this.comboViewTriggerType.Name = "comboViewTriggerType";
            this.comboViewTriggerType.Size = new System.Drawing.Size(184, 21);
            this.comboViewTriggerType.TabIndex = 1;
            this.comboViewTriggerType.SelectedIndexChanged += new System.EventHandler(this.comboViewTriggerType_SelectedIndexChanged);
            // 
            // listViewTriggers
            // 
            this.listViewTriggers.FullRowSelect = true;
            this.listViewTriggers.Location = new System.Drawing.Point(16, 48);
            this.listViewTriggers.MultiSelect = false;
            this.listViewTriggers.Name = "listViewTriggers";
            this.listViewTriggers.Size = new System.Drawing.Size(368, 296);
            this.listViewTriggers.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listViewTriggers.TabIndex = 2;
            this.listViewTriggers.View = System.Windows.Forms.View.Details;
            this.listViewTriggers.SelectedIndexChanged += new System.EventHandler(this.listViewTriggers_SelectedIndexChanged);
            // 
            // buttonEdit
            // 
            this.buttonEdit.Location = new System.Drawing.Point(144, 352);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.TabIndex = 3;
            this.buttonEdit.Text = "Edit";
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Location = new System.Drawing.Point(224, 352);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.TabIndex = 4;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonDone
            // 
            this.buttonDone.Location = new System.Drawing.Point(304, 352);
            this.buttonDone.Name = "buttonDone";
            this.buttonDone.TabIndex = 5;
            this.buttonDone.Text = "Done";
            this.buttonDone.Click += new System.EventHandler(this.buttonDone_Click);
            // 
            // ViewTriggers
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(400, 382);
            this.Controls.Add(this.buttonDone);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.listViewTriggers);
            this.Controls.Add(this.comboViewTriggerType);
            this.MaximizeBox = false;
            this.MinimumSize = new System.Drawing.Size(275, 200);
            this.Name = "ViewTriggers";
            this.Text = "View Triggers";
            this.Resize += new System.EventHandler(this.ViewTriggers_Resize);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Edit and Delete act on the selected row, so both are enabled only while a row is
        /// selected.
        /// </summary>
        private void HandleButtons()
        {
            if ( listViewTriggers.SelectedItems.Count > 0 ) 
            {
                buttonDelete.Enabled = true;
                buttonEdit.Enabled = true;
            }
            else
            {
                buttonDelete.Enabled = false;
                buttonEdit.Enabled = false;
            }
        }

        private void comboViewTriggerType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            FillTriggerList();
        }

        /// <summary>
        /// Rebuilds the columns and rows for the selected event type, then refreshes the button
        /// states because clearing the rows drops the selection.
        /// </summary>
        private void FillTriggerList()
        {
            string tsEvent, tsSubType, tsCurrentEventID, tsNumberedTrigger, tsPropertyName;
            string tsValue;
            bool tbShowTrigger=true;
            int tnCount;
            string[] tsColumns;

            listViewTriggers.Columns.Clear();
            listViewTriggers.Items.Clear();

            tsEvent = comboViewTriggerType.SelectedItem.ToString();
            tsSubType = Trigger.GetSubtypesToMatchFromName(tsEvent);
            tsColumns = Trigger.GetColumns(tsEvent);

            listViewTriggers.BeginUpdate();
            // The event's own columns come first and the two action columns come last.
            // GetColumnForTrigger finds values by header text in this order.
            foreach ( string currentColumn in tsColumns ) listViewTriggers.Columns.Add(currentColumn, 120, HorizontalAlignment.Left );
            listViewTriggers.Columns.Add("Action", 120, HorizontalAlignment.Left );
            listViewTriggers.Columns.Add("Action Options", 120, HorizontalAlignment.Left );

            tsCurrentEventID = Trigger.GetEventID(tsEvent);
            tnCount=0;
            // Triggers are numbered from 1 without gaps. The scan stops at the first TriggerN
            // whose SubtypeTrigger reads back empty. A trigger with a different subtype is skipped
            // but the scan goes on. A matching trigger that has no Param1 also ends the scan,
            // because InsertTriggerIntoList returns false for it.
            while (tbShowTrigger)
            {
                tnCount=tnCount + 1;
                tsNumberedTrigger = "Trigger" + tnCount;
                tsPropertyName = "Events/byCommand/" + tsCurrentEventID + "/" + tsNumberedTrigger + "/SubtypeTrigger";
                // Each read passes a 256-character buffer by reference. After the call, an empty
                // string means the property is missing.
                tsValue=new string('\0', 256);
                pm.GetProperty(Trigger.GetEventsXmlFilePath(), tsPropertyName, ref tsValue, false);
                if ( tsValue.Length>0 )
                {
                    if ( tsValue == tsSubType )
                    {
                        tbShowTrigger = InsertTriggerIntoList(tsCurrentEventID, tsNumberedTrigger);
                    }
                }
                else
                {
                    tbShowTrigger=false;
                }
            }
            listViewTriggers.Sort();
            listViewTriggers.EndUpdate();
            HandleButtons();

        }

        /// <summary>
        /// Builds one row from Param1, Param2 and onward until a parameter reads back empty. The
        /// row is added only if Param1 gave it text, and the return value tells FillTriggerList
        /// whether to keep scanning.
        /// </summary>
        private bool InsertTriggerIntoList(string tsEvent, string tsNumberedTrigger)
        {
            string tsValue, tsXmlPath, tsValueType, tsPropertyName;
            // Carries a LadderName value forward to a later StepStage parameter of the same
            // trigger. This works only when the ladder parameter comes first.
            string tsPassAlong="", tsTranslatedValue;
            int tnCount;
            bool tbShowtrigger=true;

            tsXmlPath = Trigger.GetEventsXmlFilePath();
            
            tnCount=0;
            ListViewItem lviItem = new ListViewItem("",0);

            while (tbShowtrigger)
            {
                tnCount ++;
                tsPropertyName = "Param" + tnCount;
                tsValue=new string('\0', 256);
                tsPropertyName = "Events/byCommand/" + tsEvent + "/" + tsNumberedTrigger + "/" + tsPropertyName;
                pm.GetProperty(tsXmlPath, tsPropertyName, ref tsValue, false);
                if ( tsValue.Length>0 )
                {
                    tsPropertyName = "Param" + tnCount + "Type";
                    tsPropertyName = "Events/byCommand/" + tsEvent + "/" + tsNumberedTrigger + "/" + tsPropertyName;
                    tsValueType=new string('\0', 256);
                    pm.GetProperty(tsXmlPath, tsPropertyName, ref tsValueType, false);
                    tsTranslatedValue = TranslateValueToDisplayText(tsValueType, tsValue, ref tsPassAlong);

                    if ( tnCount == 1)
                    {
                        lviItem.Text = tsTranslatedValue;
                        // The Tag keeps the raw Param1 value, not its translated text, as the
                        // object ID for editing.
                        lviItem.Tag = new TriggerData(tsValue, tsNumberedTrigger);
                    }
                    else
                    {
                        lviItem.SubItems.Add(tsTranslatedValue);
                    }
                    tbShowtrigger=true;
                }
                else
                {
                    tbShowtrigger=false;
                }
            }
                // Now insert the action
            tsValue=new string('\0', 256);
            tsPropertyName="Events/byCommand/" + tsEvent + "/" + tsNumberedTrigger + "/Action/Custom";
            pm.GetProperty(tsXmlPath, tsPropertyName, ref tsValue, false);
            // Action columns are added only when a custom action exists. Without one the row has
            // fewer subitems, and GetColumnForTrigger returns "" for those columns.
            if ( tsValue.Length>0 )
            {
                lviItem.SubItems.Add(tsValue);
                tsPropertyName="Events/byCommand/" + tsEvent + "/" + tsNumberedTrigger + "/Action/CustomCommandLine";
                pm.GetProperty(tsXmlPath, tsPropertyName, ref tsValue, false);
                if ( tsValue.Length>0 )
                {
                    lviItem.SubItems.Add(tsValue);
                }
                else
                {
                    lviItem.SubItems.Add("");
                }
            }

            if ( lviItem.Text != "" )
            {
                listViewTriggers.Items.Add(lviItem);
                return (true);
            }

            return (false);

        }

        /// <summary>
        /// A value of "*" shows as "All" whatever its type. ProdID, StepStage and DocID values are
        /// looked up as names. Any other type, including LadderName, is shown as stored.
        /// </summary>
        private string TranslateValueToDisplayText(string tsValueType, string tsValue, ref string tsPassAlong)
        {
            if ( tsValue.Trim() == "*" ) return("All");
            switch(tsValueType)
            {
                case "ProdID":
                    return(pm.getNameFromProdID(tsValue));
                case "LadderName":
                    tsPassAlong = tsValue;
                    break;
                case "StepStage":
                    return(pm.getStepNameFromLadderAndStep(tsPassAlong, tsValue));
                case "DocID":
                    return(pm.getDocNameFromDocID(tsValue));
            }

            return(tsValue);

        }

        private void buttonDone_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void buttonDelete_Click(object sender, System.EventArgs e)
        {
            string tsEvent, tsXmlPath, tsCurrentEventID, tsNumberedTrigger;
            string tsProperty, tsLastTrigger;
            TriggerData tData;
            int nIdx;

            // With nothing selected in the combo there is no event ID to build paths from.
            if (comboViewTriggerType.SelectedIndex==-1) return;
            if ( System.Windows.Forms.DialogResult.No == System.Windows.Forms.MessageBox.Show("Are you sure you want to delete this trigger?\nThis action can not be undone.","Confirm Deletion",System.Windows.Forms.MessageBoxButtons.YesNo,System.Windows.Forms.MessageBoxIcon.Exclamation,System.Windows.Forms.MessageBoxDefaultButton.Button2)) return;

            tsXmlPath = Trigger.GetEventsXmlFilePath();
            tsEvent   = comboViewTriggerType.SelectedItem.ToString();
            tsCurrentEventID = Trigger.GetEventID(tsEvent);
            // Uses one less than the number GetLastNumberedTrigger returns. For example, a return
            // of 5 gives "Trigger4" as the trigger to move into the deleted slot.
            tsLastTrigger = "Trigger" + (Trigger.GetLastNumberedTrigger(tsCurrentEventID, Trigger.GetEventsXmlFilePath()) -1);

            // MultiSelect is off, so at most one row is selected here.
            for (nIdx=0;nIdx<listViewTriggers.SelectedItems.Count;nIdx++)
            {
                tData = (TriggerData)listViewTriggers.SelectedItems[nIdx].Tag;
                tsNumberedTrigger = tData.GetNumberedTrigger();
                tsProperty = "Events/byCommand/" + tsCurrentEventID + "/" + tsNumberedTrigger;
                pm.DeleteProperty(tsXmlPath, tsProperty, false);
                // to keep the numbers contiguous, move the last one into the place we just deleted
                if ( tsNumberedTrigger != tsLastTrigger )
                {
                    tsProperty = "Events/byCommand/" + tsCurrentEventID;
                    MoveTriggerData(tsXmlPath, tsProperty, tsLastTrigger, tsNumberedTrigger);
                }
                FillTriggerList();
            }

        }


        /// <summary>
        /// Moves a trigger's data from one numbered slot to another under tsProperty. Each value is
        /// read from the source, deleted there and written to the target. tsValue is reused as the
        /// buffer for every read.
        /// </summary>
        private void MoveTriggerData(string tsXmlPath, string tsProperty, string tsMoveFrom, string tsMoveTo)
        {
            string tsValue, tsFullProperty, tsModParam;
            string[] tsKeys;
            int nCount;

            tsValue = new string('\0', 256);
            tsFullProperty="";
            tsKeys = Trigger.GetTriggerKeys();


                // start by copying all the keys
            for (nCount=0; nCount < tsKeys.Length; nCount ++)
            {
               tsFullProperty = tsProperty + "/" + tsMoveFrom + "/" + tsKeys[nCount];
               pm.GetProperty(tsXmlPath, tsFullProperty, ref tsValue, false);
               if ( tsValue.Length>0 )
               {
                   pm.DeleteProperty(tsXmlPath,tsFullProperty, false);
                   tsFullProperty = tsProperty + "/" + tsMoveTo + "/" + tsKeys[nCount];
                   pm.SetProperty(tsXmlPath,tsFullProperty, tsValue, false);
               }
            }

            // now copy the parameters
            nCount=0;
            tsModParam="";
            bool tbMoveThis = true;
            // For each n, moves ParamN, then ParamNName, then ParamNType. The loop stops at the
            // first of these that is missing, so ParamN may already have moved when its Name is
            // absent.
            while (tbMoveThis)
            {
               nCount ++;
               tsModParam = "Param" + nCount;
               tsFullProperty = tsProperty + "/" + tsMoveFrom + "/" + tsModParam;
               pm.GetProperty(tsXmlPath, tsFullProperty, ref tsValue, false);
               if ( tsValue.Length>0 )
               {
                   pm.DeleteProperty(tsXmlPath,tsFullProperty, false);
                   tsFullProperty = tsProperty + "/" + tsMoveTo + "/" + tsModParam;
                   pm.SetProperty(tsXmlPath,tsFullProperty, tsValue, false);
                   tsModParam = tsModParam + "Name";
                   tsFullProperty = tsProperty + "/" + tsMoveFrom + "/" + tsModParam;
                   pm.GetProperty(tsXmlPath, tsFullProperty, ref tsValue, false);
                   if ( tsValue.Length>0 )
                   {
                       pm.DeleteProperty(tsXmlPath,tsFullProperty, false);
                       tsFullProperty = tsProperty + "/" + tsMoveTo + "/" + tsModParam;
                       pm.SetProperty(tsXmlPath,tsFullProperty, tsValue, false);

                       tsModParam = "Param" + nCount + "Type";
                       tsFullProperty = tsProperty + "/" + tsMoveFrom + "/" + tsModParam;
                       pm.GetProperty(tsXmlPath, tsFullProperty, ref tsValue, false);
                       if ( tsValue.Length>0 )
                       {
                           pm.DeleteProperty(tsXmlPath,tsFullProperty, false);
                           tsFullProperty = tsProperty + "/" + tsMoveTo + "/" + tsModParam;
                           pm.SetProperty(tsXmlPath,tsFullProperty, tsValue, false);
                       }
                       else
                       {
                           tbMoveThis = false;
                       }
                   }
                   else
                   {
                       tbMoveThis = false;
                   }
               }
               else
               {
                   tbMoveThis = false;
               }
            }

               // finish by removing the old action and the old trigger
            tsFullProperty = tsProperty + "/" + tsMoveFrom + "/Action";
            // Whatever is left under the source Action and the source trigger node itself is
            // deleted last, so the old slot no longer exists.
            pm.DeleteProperty(tsXmlPath,tsFullProperty, true);

            tsFullProperty = tsProperty + "/" + tsMoveFrom;
            pm.DeleteProperty(tsXmlPath,tsFullProperty, true);

        }

        private void listViewTriggers_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            HandleButtons();
        }

        private void buttonEdit_Click(object sender, System.EventArgs e)
        {
            string tsObjectID, tsNumberedTrigger;
            string tsProperty, tmpStr;
            int nLVIIndex;
            TriggerData tData;

            tsObjectID="";
            tsNumberedTrigger="";
            nLVIIndex = -1;

            // Delete and Edit are enabled only while a row is selected, and at most one can be
            // selected, so this takes the values of that one row.
            for (int nIndex=0; nIndex < listViewTriggers.SelectedItems.Count; nIndex++)
            {
                tData = (TriggerData)listViewTriggers.SelectedItems[nIndex].Tag;
                tsObjectID = tData.GetObjectID();
                tsNumberedTrigger = tData.GetNumberedTrigger();
                nLVIIndex = listViewTriggers.SelectedItems[nIndex].Index;

            }

            EditTrigger tfEditTrigger = new EditTrigger();

            // instantiate
            tfEditTrigger.Action = GetColumnForTrigger("Action", nLVIIndex);
            tfEditTrigger.Parameters = GetColumnForTrigger("Action Options", nLVIIndex);
            tfEditTrigger.Number = tsNumberedTrigger;
            tfEditTrigger.ObjectID = tsObjectID;
            tfEditTrigger.EventName = comboViewTriggerType.SelectedItem.ToString();
            tfEditTrigger.EventCommand = Trigger.GetEventID(tfEditTrigger.EventName);

                // actions
            tsProperty = "Events/byCommand/" + tfEditTrigger.EventCommand + "/" + tsNumberedTrigger + "/" + "Action/Custom";
            tmpStr = new string('\0', 256);
            pm.GetProperty(Trigger.GetEventsXmlFilePath(), tsProperty, ref tmpStr, false);

                // number
            char[] tcNumber = tfEditTrigger.Number.ToCharArray();
            int nDigitStart = 0;
            for (int nPos = 0; nPos < tcNumber.Length; nPos++)
            {
                if (Char.IsDigit(tcNumber[nPos]))
                {
                    nDigitStart = nPos;
                    break;
                }
            }
            tfEditTrigger.Number = tfEditTrigger.Number.Substring(nDigitStart);
            
            tfEditTrigger.ShowDialog();
            // The dialog may have changed the stored trigger, so the list is rebuilt from the
            // file.
            FillTriggerList();

        }

        /// <summary>
        /// Column position equals subitem position. Returns "" when no column has this header text,
        /// or the row has no value in it, as a trigger without a custom action.
        /// </summary>
        private string GetColumnForTrigger(string tsColumnName, int tnIndex)
        {

            for ( int nCount = 0; nCount < listViewTriggers.Columns.Count; nCount++ )
            {
                if ( listViewTriggers.Columns[nCount].Text == tsColumnName && nCount < listViewTriggers.Items[tnIndex].SubItems.Count )
                {
                    return(listViewTriggers.Items[tnIndex].SubItems[nCount].Text);
                }
            }
            return("");
        }

        /// <summary>
        /// Grows the list by the change in form size and shifts the three buttons by the same
        /// amount, which keeps them anchored to the bottom right. For example, widening the form
        /// from 400 to 450 makes the list 50 pixels wider and moves each button 50 pixels right.
        /// </summary>
        private void ViewTriggers_Resize(object sender, System.EventArgs e)
        {
            int nWidth;
            int nHeight;
            nWidth = Width - _nWidth;
            nHeight = Height - _nHeight;
            listViewTriggers.Width += nWidth;
            listViewTriggers.Height += nHeight;

            Point tPt;
            tPt = buttonEdit.Location;
            tPt.Offset(nWidth, nHeight);
            buttonEdit.Location = tPt;
            tPt = buttonDelete.Location;
            tPt.Offset(nWidth, nHeight);
            buttonDelete.Location = tPt;
            tPt = buttonDone.Location;
            tPt.Offset(nWidth, nHeight);
            buttonDone.Location = tPt;

            // Store the new size so the next resize is measured from here and not from the
            // starting size.
            _nWidth = Width;
            _nHeight = Height;
        }
    }
}
