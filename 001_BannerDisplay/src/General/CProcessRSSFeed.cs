using System;
using System.Collections.Generic;
using System.Timers;
using System.Data;
using VideoOS.Platform;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Xml.Serialization;

namespace BannerDisplay.General
{
    /// <summary>
    /// Polls the XML feed on a timer, sends up to FeedLoopNumber items newest first, and withdraws
    /// items sent last time that are no longer included.
    /// </summary>
    class CProcessRSSFeed
    {
        public string LocalTempFolder
        {get {return _tempFolder;}set{_tempFolder=value;}}
        
        public string XmlLocation
        {get {return _xmlLocation;}set{_xmlLocation=value;}}
        
        public string DefaultImage
        {get {return _defaultImage;}set{_defaultImage=value;}}

        public int XMLRefresh
        {get { return _xmlRefresh; }set { _xmlRefresh = value; }}

        public int FeedLoopNumber
        { get { return _feedLoopNumber; } set { _feedLoopNumber = value; } }

        public int ScrollRefreshInterval
        { get { return _scrollRefreshInterval; } set { _scrollRefreshInterval = value; } }

        /// <summary>
        /// Poll interval in milliseconds; only read by Init, so changes after Init have no effect.
        /// </summary>
        private int _xmlRefresh = 5000;
        private int _scrollRefreshInterval = 100;
        private string _tempFolder;
        private string _xmlLocation;
        private string _defaultImage;
        private System.Timers.Timer ReadXMLTimer = new System.Timers.Timer();
        /// <summary>
        /// Item times sent on the previous poll; compared with the current set to find items to
        /// withdraw.
        /// </summary>
        private List<DateTime> FeedList = new List<DateTime>();
        /// <summary>
        /// Defaults to 0, which sends no broadcast items until it is set above 0.
        /// </summary>
        private int _feedLoopNumber;
        private int _messageSwitchInterval = 1000;
        public int MessageSwitchInterval { get { return _messageSwitchInterval; } set { _messageSwitchInterval = value; } }

        //Classes
        CConvertXML XMLConverter = null;
        Communications Comms= null;

        public CProcessRSSFeed()
        {
        }

        /// <summary>
        /// Returns false if the channel or timer could not be set up; the failure is logged rather
        /// than thrown.
        /// </summary>
        public bool Init()
        {
            try
            {
                Comms = new Communications();
                //Start the poll instance Look for files
                ReadXMLTimer.Elapsed += new ElapsedEventHandler(ReadXMLTimer_Tick); //Start the timer that reads the XML file
                // Set before enabling so the first tick comes after one full interval.
                ReadXMLTimer.Interval = _xmlRefresh;
                this.ReadXMLTimer.Enabled = true; //start the poll timer watching the remote
            }
            catch (Exception Ex)
            {
                EnvironmentManager.Instance.Log(false, "CProcessRSSFeed.Init", "XML Processing Startup Failed!", null);
                EnvironmentManager.Instance.Log(false, "CProcessRSSFeed.Init", Ex.Message, null);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stops the timer before closing the channel; a tick already running can still use Comms
        /// after it is set to null. A processor that never started has no channel to close.
        /// </summary>
        public void Close()
         {
             ReadXMLTimer.Enabled = false;
             if (Comms != null)
                 Comms.Close();
             Comms = null;
             ReadXMLTimer.Dispose();
         }

         // Timer Poll the XML File Event Handler
         private void ReadXMLTimer_Tick(object source, ElapsedEventArgs e)
         {
             // The timer is paused for the whole poll so a slow file read cannot overlap the next
             // tick.
             try
             {
                 //Stop the timer while processing
                 ReadXMLTimer.Enabled = false;

                 //Process the XML File
                 XMLConverter = new CConvertXML();
                 // Items are sent only when the file was read; a failed read leaves the previous
                 // items in place.
                 if (XMLConverter.ProcessFile(_xmlLocation, _tempFolder))
                 {
                     GetandsendNewsFeeds(XMLConverter.PDataSet);
                 }
             }
             catch (Exception Ex)
             {
                 EnvironmentManager.Instance.Log(false, "CProcessRSSFeed.ReadXMLTimer_Tick", Ex.Message, null);
             }
             // Re-enabled even after an error, so polling continues after a bad file.
             XMLConverter = null;
             //Restart the timer
             ReadXMLTimer.Enabled = true;
         }

         /// <summary>
         /// Sends up to FeedLoopNumber items newest first, then withdraws any item time sent last
         /// poll that was not sent this time.
         /// </summary>
         private void GetandsendNewsFeeds(DataSet _DsXML)
         {
             // An empty feed sends and withdraws nothing, so items already shown remain.
             if (_DsXML.Tables.Count == 0)
                 return;

             try
             {
                 DataSet _NewDsXML = new DataSet();

                 //Sort the Table by date
                 _DsXML.Tables[0].DefaultView.Sort = "ItemTime Desc";
                 // ToTable copies the rows in view order, so the loop below sees them sorted
                 // newest first.
                 _NewDsXML.Tables.Add(_DsXML.Tables[0].DefaultView.ToTable());

                 List<DateTime> NewFeeds = new List<DateTime>();
                 // Counts only broadcast items; items with a user name or a Cycles value do not
                 // count toward the limit.
                 int j = 1;
                 foreach (DataRow DR in _NewDsXML.Tables[0].Rows)
                 {
                     //only process the required number of feeds
                     if (j > _feedLoopNumber) break;
                     // Each field is read on its own; a missing column or a value that cannot be
                     // converted keeps the default.
                     try
                     {
                         try
                         {
                             //Get all the details out, keeping the defaults for missing values
                             //Banner Text
                             String BannerText = "";
                             try
                             {
                                 BannerText = DR["BannerText"].ToString();
                             }
                             catch (Exception)
                             {
                             }
                             //FG Color
                             String FGColour = "";
                             try
                             {
                                 FGColour = DR["FGColour"].ToString();
                             }
                             catch (Exception)
                             {
                             }
                             //BG Color
                             String BGColour = "";
                             try
                             {
                                 BGColour = DR["BGColour"].ToString();
                             }
                             catch (Exception)
                             {
                             }
                             //Size
                             int TextSize = 24;
                             try
                             {
                                 TextSize = Convert.ToInt32(DR["TextSize"]);
                             }
                             catch (Exception)
                             {
                             }

                             //Style
                             string TextStyle = "";
                             try
                             {
                                 TextStyle = DR["TextStyle"].ToString();
                             }
                             catch (Exception)
                             {
                             }

                             //Height
                             int BannerHeight = 0;
                             try
                             {
                                 BannerHeight = Convert.ToInt32(DR["BannerHeight"]);
                             }
                             catch (Exception)
                             {
                             }

                             //Width
                             int BannerWidth = 0;
                             try
                             {
                                 BannerWidth = Convert.ToInt32(DR["BannerWidth"]);
                             }
                             catch (Exception)
                             {
                             }
                             //Speed
                             int DesktopScrollSpeed = 1;
                             try
                             {
                                 DesktopScrollSpeed = Convert.ToInt32(DR["speed"]);
                             }
                             catch (Exception)
                             {
                             }
                             //Mobile Speed, defaults to the desktop speed
                             int MobileScrollSpeed = 1;
                             try
                             {
                                 MobileScrollSpeed = Convert.ToInt32(DR["MobileSpeed"]);
                             }
                             catch (Exception)
                             {
                                 // Used only when MobileSpeed is missing or invalid; a valid value
                                 // is kept even when it differs from the desktop speed.
                                 MobileScrollSpeed = DesktopScrollSpeed;
                             }

                             //Refresh Rate
                             int RefreshRate = 5;
                             try
                             {
                                 RefreshRate = Convert.ToInt32(DR["RefreshRate"]);
                             }
                             catch (Exception)
                             {
                             }
                             //Image
                             Image LocalImage = null;
                             try
                             {
                                 // A missing column falls back to the default image; a bad path is
                                 // handled inside GetImageFromFile.
                                 LocalImage = GetImageFromFile(DR["image"].ToString());
                             }
                             catch (Exception)
                             {
                                 try
                                 {
                                     LocalImage = GetImageFromFile(_defaultImage);
                                 }
                                 catch (Exception)
                                 {
                                     LocalImage = null;
                                 }
                             }

                             //Image Height
                             int ImageHeight = 0;
                             try
                             {
                                 ImageHeight = Convert.ToInt32(DR["imageHeight"]);
                             }
                             catch (Exception)
                             {
                             }
                             //Image Width
                             int ImageWidth = 0;
                             try
                             {
                                 ImageWidth = Convert.ToInt32(DR["imageWidth"]);
                             }
                             catch (Exception)
                             {
                             }

                             //UserName
                             String Username = "";
                             try
                             {
                                 Username = DR["UserName"].ToString();
                             }
                             catch (Exception)
                             {
                             }

                             //Emergency
                             Boolean Emergency = false;
                             try
                             {
                                 Emergency = Convert.ToBoolean(DR["Emergency"]);
                             }
                             catch (Exception)
                             {
                             }

                             int Cycles = 0;

                             try
                             {
                                 Cycles = Convert.ToInt32(DR["Cycles"]);
                             }
                             catch (Exception)
                             {
                             }

                             //Message Time
                             try
                             {
                                 DateTime MessageTime;
                                 // An item without a valid ItemTime, or one that fails to send, is
                                 // logged and skipped: it is not recorded, so it cannot be withdrawn
                                 // later.
                                 MessageTime = Convert.ToDateTime(DR["ItemTime"]);

                                 // Counted before sending, so with FeedLoopNumber 3 the loop stops
                                 // once three broadcast items have been handled.
                                 if (Cycles == 0 && Username == "")
                                     j++;

                                 //Sent via the comms
                                 Comms.SendMessage(BannerText, FGColour, BGColour
                                    , TextSize, TextStyle, BannerHeight, BannerWidth
                                     , DesktopScrollSpeed, MobileScrollSpeed, RefreshRate, LocalImage, ImageWidth, ImageHeight, Username
                                     , Emergency, _scrollRefreshInterval, _messageSwitchInterval, _feedLoopNumber, Cycles, MessageTime, false);
                                 //Keep a track of what was sent
                                 NewFeeds.Add(MessageTime);
                             }
                             catch (Exception Ex)
                             {
                                 EnvironmentManager.Instance.Log(false, "CProcessRSSFeed.GetNewFeeds.Item.Send", Ex.Message, null);
                             }
                             // The image is encoded into the message, so it is released here.
                             if (LocalImage != null)
                                 LocalImage.Dispose();
                         }
                         catch (Exception Ex)
                         {
                             EnvironmentManager.Instance.Log(false, "CProcessRSSFeed.GetNewFeeds.Item.CreatingMessageObjectError", Ex.Message, null);
                         }
                     }
                     catch (Exception Ex)
                     {
                         EnvironmentManager.Instance.Log(false, "CProcessRSSFeed.GetNewFeeds.Item", Ex.Message, null);
                     }
                 }

                 //delete old versions not in the loop
                 foreach (DateTime DRT in FeedList)
                 {
                     // Times are compared exactly; an item whose ItemTime changes is withdrawn and
                     // then sent as new.
                     if (NewFeeds.Exists(x => x == DRT) == false)
                     {
                         //Delete from Banner Display
                         Comms.SendMessage(DRT, true);
                     }
                 }
                 //clear the old list,  put the new list in
                 FeedList.Clear();
                 // The new list replaces the old; clearing first does not affect NewFeeds since
                 // they are different lists.
                 FeedList = NewFeeds;
             }
             catch (Exception Ex)
             {
                 EnvironmentManager.Instance.Log(false, "CProcessRSSFeed.GetNewFeeds", Ex.Message, null);
             }
         }

         //Get an Image from the file. If it fails, use the default image

         private Image GetImageFromFile(String ImageFilePath)
         {
             // The default image is loaded on every call, even when the requested image loads.
             Image DefaultImage = null;

             try
             {
                 //Try to Get the Default Image
                 DefaultImage = Image.FromFile(_defaultImage);

             }
             catch (Exception Ex)
             {
                 EnvironmentManager.Instance.Log(false, "CProcessRSSFeed.GetImageFromFile.GetDefaultImage", Ex.Message, null);
             }

             try
             {
                 Image returnedImage;
                 // Image.FromFile throws rather than returning null, so failures reach the catch
                 // block.
                 returnedImage = Image.FromFile(ImageFilePath);
                 if (returnedImage != null)
                 {
                     //Return the returned Image, releasing the default image that is not used
                     if (DefaultImage != null)
                         DefaultImage.Dispose();
                     return returnedImage;
                 }
                 else
                 {
                     //Return the default image, if any
                     if (DefaultImage != null)
                     {
                         return DefaultImage;
                     }
                     else
                     {
                         return null;
                     }
                 }


             }
             catch (Exception Ex)
             {
                 EnvironmentManager.Instance.Log(false, "CProcessRSSFeed.GetImageFromFile.GetImage", Ex.Message, null);
                 //Return a default image
                 if (DefaultImage != null)
                 {
                     return DefaultImage;
                 }
                 else
                 { 
                     return null;
                 }
             }
         }

     }

      /// <summary>
      /// Helpers for XML serialisation and for moving images as base64 text through messaging.
      /// </summary>
      public static class SerialiseAndDeserialise
      {
          /// <summary>
          /// Deserializes XML into an object list
          /// </summary>
          /// <typeparam name="T"> Object Type of list</typeparam>
          /// <param name="toDeserialize"> XML as string</param>
          /// <returns>Object List</returns>
          public static object DeserializeObject<T>(this string toDeserialize)
          {
              XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
              StringReader textReader = new StringReader(toDeserialize);
              return xmlSerializer.Deserialize(textReader);
          }

          /// <summary>
          /// Serializes an object into XML
          /// </summary>
          /// <typeparam name="T">Type of object to serialize</typeparam>
          /// <param name="toSerialize">object to serialize</param>
          /// <returns>XML Representation</returns>
          public static string SerializeObject<T>(this T toSerialize)
          {
              XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
              StringWriter textWriter = new StringWriter();

              xmlSerializer.Serialize(textWriter, toSerialize);
              return textWriter.ToString();
          }

          /// <summary>
          /// Converts an image to a byte base64 encoded string (for storage in databases)
          /// Do not use this to convert images to your file system.  Generally it is easier to 
          /// encode an image to a byte array and just store that instead.
          /// </summary>
          /// <param name="image">the image to convert</param>
          /// <param name="format">the image format to use</param>
          /// <returns>a base-64 encoded string</returns>
          public static string ImageToBase64(Image image, ImageFormat format)
          {
              // The image bytes are copied out before the stream is disposed, so the string
              // outlives the stream.
              using (MemoryStream ms = new MemoryStream())
              {
                  // Convert Image to byte[]
                  image.Save(ms, format);
                  byte[] imageBytes = ms.ToArray();

                  // Convert byte[] to Base64 String
                  string base64String = Convert.ToBase64String(imageBytes);
                  return base64String;
              }
          }

          /// <summary>
          /// Converts a base64 encoded database string to an image with the same format it had when encoded
          /// </summary>
          /// <param name="base64String">the string to convert to an image</param>
          /// <returns>an image represented by the base64 encoded string</returns>
          /// 
          public static Image Base64ToImage(string base64String)
          {
              // Convert Base64 String to byte[]
              byte[] imageBytes = Convert.FromBase64String(base64String);
              // The stream wraps the same array, so the Write call rewrites identical bytes and
              // moves the position to the end; FromStream still reads the image because it seeks
              // the stream itself.
              MemoryStream memoryStream = new MemoryStream(imageBytes, 0, imageBytes.Length);

              // Convert byte[] to Image
              memoryStream.Write(imageBytes, 0, imageBytes.Length);
              // The stream is left open because a GDI+ image needs its source stream for the life
              // of the image.
              Image returnedImage = Image.FromStream(memoryStream, true);
              return returnedImage;
          }

      }
}
