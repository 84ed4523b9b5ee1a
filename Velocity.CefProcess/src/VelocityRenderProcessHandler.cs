/*
 * Handles scroll-position messages in the render process: "GetScrollState" reports each frame's
 * name with its X and Y offsets, and "SetScrollState" scrolls the listed frames. Both answer with
 * a "Response" message whose first argument is the request's first integer, copied back unchanged.
 * Any exception is swallowed, and if it happens before sending, no reply goes out.
 */
using Xilium.CefGlue;

namespace Velocity.CefProcess
{
    public class VelocityRenderProcessHandler : CefRenderProcessHandler
    {

        protected override bool OnProcessMessageReceived(CefBrowser browser, CefProcessId sourceProcess, CefProcessMessage message)
        {
            switch (message.Name)
            {
                case "GetScrollState":
                    GetScrollState(browser, sourceProcess, message);
                    break;
                case "SetScrollState":
                    SetScrollState(browser, sourceProcess, message);
                    break;
            }
            // Returns false for every message name, including the two acted on above.
            return false;
        }

        private static void GetScrollState(CefBrowser browser, CefProcessId sourceProcess, CefProcessMessage message)
        {
            try
            {

                using (var response = CefProcessMessage.Create("Response"))
                {
                    using (var resultList = CefListValue.Create())
                    {

                        // Copies the request's integer from argument 0 into reply slot 0.
                        response.Arguments.SetInt(0, message.Arguments.GetInt(0));

                        var framesNames = browser.GetFrameNames();
                        // i is a flat index in which each frame takes three slots: name, X, then
                        // Y; with two frames the second uses slots 3, 4 and 5.
                        int i = 0;
                        foreach (var frameName in framesNames)
                        {
                            var frame = browser.GetFrame(frameName);
                            resultList.SetString(i++, frameName);

                            CefV8Value result;
                            CefV8Exception exception;
                            // Any exception reported by the evaluation is not checked; the result
                            // is read directly as an integer.
                            frame.V8Context.TryEval("window.pageXOffset", out result, out exception);

                            resultList.SetInt(i++, result.GetIntValue());

                            frame.V8Context.TryEval("window.pageYOffset", out result, out exception);
                            resultList.SetInt(i++, result.GetIntValue());
                        }
                        // The flat triple list goes in reply slot 1, the same layout
                        // SetScrollState reads.
                        response.Arguments.SetList(1, resultList);
                        browser.SendProcessMessage(sourceProcess, response);
                    }
                }
            }
            catch
            {
                // ignored
            }
        }
        private static void SetScrollState(CefBrowser browser, CefProcessId sourceProcess, CefProcessMessage message)
        {
            try
            {
                using (var response = CefProcessMessage.Create("Response"))
                {

                    response.Arguments.SetInt(0, message.Arguments.GetInt(0));

                    var setList = message.Arguments.GetList(1);
                    // Integer division drops a trailing partial triple; for example, seven entries
                    // give two frames.
                    var itemCount = setList.Count / 3;

                    for (int i = 0; i < itemCount; i++)
                    {
                        CefV8Value result;
                        CefV8Exception exception;

                        var index = 3 * i;
                        var frameName = setList.GetString(index);
                        var left = setList.GetInt(index + 1);
                        var top = setList.GetInt(index + 2);

                        // A null name selects the main frame instead of a named one.
                        var frame = frameName == null ? browser.GetMainFrame() : browser.GetFrame(frameName);
                        // The left and top integers are placed into a scrollTo script run in the
                        // frame's V8 context.
                        frame.V8Context.TryEval($"window.scrollTo({left},{top});", out result, out exception);
                    }

                    // The reply carries only the copied integer and is sent after every frame in
                    // the list has been scrolled.
                    browser.SendProcessMessage(sourceProcess, response);
                }
            }
            catch
            {
                // ignored
            }
        }

    }
}
