/*
 * Batch action that runs a user-supplied AppleScript once per connection and reports the script's
 * result or error in each BatchActionResult. CreateContext asks for the script text. ExecuteAction
 * checks the context and calls Execute inside BeginUpdate/EndUpdate on the connection manager's
 * data source. Execute prepends a tell line built from the connection ID, runs the text through
 * NSAppleScript, and turns the returned descriptor or the error dictionary into a message and
 * status. NSAppleEventDescriptorAsString renders descriptors recursively for that message.
 */
using System;
using System.Text;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public sealed class CustomAppleScriptAction : BatchActionBase
    {
        public CustomAppleScriptAction()
        {
            this.SmallImage = ImageLoader.LoadImage(ImageKey.BatchActionCustomAppleScriptSmall);
            this.LargeImage = ImageLoader.LoadImage(ImageKey.BatchActionCustomAppleScriptLarge);
        }

        /// <summary>
        /// Carries the script text from CreateContext to every ExecuteAction call.
        /// </summary>
        public sealed class AppleScriptArgument : BatchActionContext
        {
            public string Script { get; set; }
        }

        public override string MenuKey
        {
            get { return LabelSource.mnuCustomAppleScript; }
        }

        /// <summary>
        /// Every connection qualifies; the script itself decides what to do with it.
        /// </summary>
        public override bool CanRun(Connection connection, BatchActionContext parameter)
        {
            return true;
        }

        /// <summary>
        /// Sets the hide-preview flag to false before handing the command to the dialogs'
        /// RunCommand.
        /// </summary>
        public override void Dispatch(ActionCommand command)
        {
            Diagnostics2.Dialogs.SetHidePreviewTerminal(false);
            Diagnostics2.Dialogs.RunCommand(command);
        }

        public override BatchActionResult ExecuteAction(Connection connection, BatchActionContext parameter)
        {
            BatchActionResult result = new BatchActionResult();
            result.ConnectionId = connection.ID;
            result.Status = BatchActionResultStatus.Pending;

            Diagnostics2.ConnectionManager.CurrentDataSource.BeginUpdate();

            try
            {
                // Unlike the convert actions, a missing context here counts as a failure with the
                // NullParameter message rather than a silent Pending result.
                var p = parameter as AppleScriptArgument;
                if (p == null)
                {
                    result.Message = Messages.NullParameter;
                    result.Status = BatchActionResultStatus.Failed;
                    return result;
                }

                Execute(connection, p, result);
            }
            finally
            {
                Diagnostics2.ConnectionManager.CurrentDataSource.EndUpdate();
            }
            return result;
        }

        public override BatchActionContext CreateContext(Connection[] connections)
        {
            var script = Diagnostics2.Dialogs.AskAppleScript();
            // A null or empty answer is treated as a cancel and yields no context.
            if (string.IsNullOrEmpty(script))
            {
                return null;
            }

            return new AppleScriptArgument() { Script = script };
        }

        /// <summary>
        /// Renders a descriptor as text. Null gives an empty string, and a descriptor with no items
        /// gives its StringValue in double quotes. A list gives its items rendered recursively
        /// inside braces, separated by a comma and a space; for example, a list of the strings a
        /// and b becomes {"a", "b"}.
        /// </summary>
        private static string NSAppleEventDescriptorAsString(NSAppleEventDescriptor eventDescriptor)
        {
            if (eventDescriptor == null)
            {
                return string.Empty;
            }

            if (eventDescriptor.NumberOfItems < 1)
            {
                return "\"" + eventDescriptor.StringValue + "\"";

            }

            string results = "{";
            // Descriptor items are indexed from 1, so the loop runs from 1 through NumberOfItems
            // inclusive.
            int i = 1;
            while (i <= eventDescriptor.NumberOfItems)
            {
                results += NSAppleEventDescriptorAsString(eventDescriptor.DescriptorAtIndex(i));
                if (i < eventDescriptor.NumberOfItems) { results += ", "; }

                i++;
            }
            results += "}";
            return results;
        }

        private void Execute(Connection connection, AppleScriptArgument parameter, BatchActionResult result)
        {

            StringBuilder script = new StringBuilder();
            // The script is this targeting line with the connection ID as the Terminal window id,
            // then a blank line, then the user's script.
            StringBuilder s1 = script.AppendLine("tell application \"Terminal\" to set current settings of window id \"" + connection.ID + "\"");
            StringBuilder s2 = script.AppendLine();
            StringBuilder s3 = script.AppendLine(parameter.Script);

            NSAppleScript appleScript = new NSAppleScript(script.ToString());
            NSAppleEventDescriptor eventDescriptor = null;
            NSDictionary resultDictionary = null;
            StringBuilder sb = new StringBuilder();
   
            //catch syntax errors
            try
            {
                // Errors raised while the script runs come back through resultDictionary; the
                // catch below only handles exceptions thrown by the call itself.
                eventDescriptor = appleScript.ExecuteAndReturnError(out resultDictionary);
            }
            catch (Exception e)
            {
                result.Status = BatchActionResultStatus.Failed;
                StringBuilder s4 = sb.AppendLine(e.Message);
                result.Message = sb.ToString();
                return;
            }

            //return the result
            if (eventDescriptor != null)
            {
                // The rendered return value becomes the message. If the error check below also
                // fires, its lines are appended after this value because both use the same
                // builder.
                string eventDescriptorAsString = NSAppleEventDescriptorAsString(eventDescriptor);
                if (!string.IsNullOrEmpty(eventDescriptorAsString))
                {
                    StringBuilder s5 = sb.AppendLine(eventDescriptorAsString);
                    result.Message = sb.ToString();
                }
            }
            
            //catch errors when the script is run
            if (resultDictionary != null)
            {
                // A non-empty error dictionary marks the result Failed. The first line uses the
                // Symbol05 entry or Unknown error, and the Symbol06 and Symbol09 entries are added
                // when present, the last with any execution error: prefix removed.
                if (resultDictionary.Count > 0)
                {
                    result.Status = BatchActionResultStatus.Failed;
                    StringBuilder s6 = sb.AppendLine("Error: " + (resultDictionary.ContainsKey(FrameworkSymbols.Symbol05) ? resultDictionary.ValueForKey(new NSString((string)FrameworkSymbols.Symbol05)).ToString() : "Unknown error"));
                    if (resultDictionary.ContainsKey(FrameworkSymbols.Symbol06)) { StringBuilder s7 = sb.AppendLine("Error number: " + resultDictionary.ValueForKey(new NSString((string)FrameworkSymbols.Symbol06)).ToString()); }
                    if (resultDictionary.ContainsKey(FrameworkSymbols.Symbol09)) { StringBuilder s8 = sb.AppendLine("Error message: " + resultDictionary.ValueForKey(new NSString((string)FrameworkSymbols.Symbol09)).ToString().Replace("execution error: ", string.Empty)); }
                    result.Message = sb.ToString();
                    return;
                }
            }
            // Reached only when no exception occurred and the error dictionary is null or empty.
            result.Status = BatchActionResultStatus.Ok;
        }
    }
}
