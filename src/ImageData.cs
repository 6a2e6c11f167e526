/*
 * Holds the metadata stored as a JSON file beside one image: user name, timestamp, calibration
 * text and a list of text annotations, plus an image number and project name taken from the file
 * path. The path constructor first fills defaults through the four-argument constructor. It then
 * takes the number from trailing digits of the file name and, if the file exists and deserializes,
 * replaces timestamp, calibration and annotations with repaired stored values. Save writes the
 * object back with JavaScriptSerializer. Image names are the number zero-padded to four digits,
 * with a prefix for the marked-up variant, and the Next methods step that number.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Globalization;

namespace MicroViewer
{
    class ImageData
    {
        /// <summary>
        /// Calibration given to new records; a stored null calibration is instead repaired to an
        /// empty string.
        /// </summary>
        public const string UNDEFINED = "Undefined";

        /// <summary>
        /// Joined with the padded number to name marked-up images, e.g. number 7 gives "Imm_0007".
        /// </summary>
        private const String IMAGE_WITH_MARKUP_NAME_PREFIX = "Imm_";

        private string _userName;
        private DateTime _timestamp;
        private string _calibration;
        private List<Annotation> _annotations;
        /// <summary>
        /// Image number behind ImageName; the serializer ignores this field, and the constructors
        /// set it from an argument or from the file name.
        /// </summary>
        [ScriptIgnore]
        private int _imageCount;
        /// <summary>
        /// Set to the name of the directory holding the data file when the record is built from a
        /// path.
        /// </summary>
        [ScriptIgnore]
        private string _projectName;

        public ImageData()
        {
        }

        /// <summary>
        /// Builds a fresh record with undefined calibration and an empty annotation list; the path
        /// constructor relies on it for every default.
        /// </summary>
        public ImageData(string projectName, string userName, DateTime timestamp, int imageCount)
        {
            this.UserName = userName;
            this.Timestamp = timestamp;
            this.Calibration = UNDEFINED;
            this.Annotations = new List<Annotation>();
            this._imageCount = imageCount;
            this.ProjectName = projectName;
        }

        /// <summary>
        /// The project name is the parent directory's name, and the userName argument replaces any
        /// stored user name.
        /// </summary>
        public ImageData(string imageDataFilePath, string userName)
            : this(Directory.GetParent(imageDataFilePath).Name, userName, DateTime.Now, 1)
        {
            // determine the image number from the filename (if it's not parseable the value is set to 1)
            int imageCount;
            // Example: "scan0012" yields "0012", parsed as 12; a name with no trailing digits
            // yields an empty match, TryParse fails and the number stays 1.
            String value = Regex.Match(Path.GetFileNameWithoutExtension(imageDataFilePath), @"\d+$").Value;
            if (Int32.TryParse(value, out imageCount))
            {
                this._imageCount = imageCount;
            }
            
            // try to read the file or just ignore it
            if (File.Exists(imageDataFilePath))
            {
                // Any read, parse or repair error is swallowed, leaving the chained constructor's
                // defaults; repair runs before the assignments, so a failure there leaves none of
                // the stored values copied.
                try
                {
                    string content = File.ReadAllText(imageDataFilePath);
                    var serializer = new JavaScriptSerializer();
                    var image = serializer.Deserialize<ImageData>(content);

                    // Default for rotten data
                    RemoveInvalidData(image);

                    this.UserName = userName;
                    this.Timestamp = image.Timestamp;
                    this.Calibration = image.Calibration;
                    this.Annotations = image.Annotations;
                    // The image number and the project name are not serialized, so they keep the
                    // values derived from the path above.
                }
                catch (Exception) {/* ignored */}
            }
        }

        /// <summary>
        /// Repairs a deserialized record in place: null user name and calibration get defaults, an
        /// unparseable timestamp becomes now, and annotations are filtered and normalized.
        /// </summary>
        static void RemoveInvalidData(ImageData imageData)
        {
            imageData.UserName = imageData.UserName ?? "Default User";
            // Round-trips the UTC timestamp the serializer gives through invariant text, back to
            // local time; if it does not parse back, the current time is used.
            if (!DateTime.TryParse(imageData.Timestamp.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out imageData._timestamp))
            {
                imageData.Timestamp = DateTime.Now;
            }
            imageData.Calibration = imageData.Calibration ?? "";
            // Walks backwards so RemoveAt does not shift entries not yet visited; null annotations
            // and those with zero or negative width or height are dropped.
            for (int i = imageData.Annotations.Count - 1; i >= 0; i--)
            {
                if (imageData.Annotations[i] == null || imageData.Annotations[i].Size.Width <= 0 || imageData.Annotations[i].Size.Height <= 0)
                {
                    imageData.Annotations.RemoveAt(i);
                }
                else
                {
                    if (String.IsNullOrEmpty(imageData.Annotations[i].FontName))
                    {
                        imageData.Annotations[i].FontName = "Tahoma";
                    }
                    // Font size is raised to at least 4, e.g. a stored 2.5 becomes 4.0; larger
                    // sizes are kept.
                    if (imageData.Annotations[i].FontSize < 4.0f)
                    {
                        imageData.Annotations[i].FontSize = 4.0f;
                    }
                }
            }
        }

        public string ImageName
        {
            get
            {
                // Four-digit zero padding: 7 gives "0007"; numbers past 9999 print more digits.
                return _imageCount.ToString("D4");
            }
            set
            {
                // int.Parse throws on text that is not an integer, so only numeric names may be
                // assigned.
                _imageCount = int.Parse(value);
            }
        }

        public String ImageWithMarkupName
        {
            get
            {
                return IMAGE_WITH_MARKUP_NAME_PREFIX + _imageCount.ToString("D4");
            }
        }
        

        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
            }
        }

        public DateTime Timestamp
        {
            get
            {
                return _timestamp;
            }
            set
            {
                _timestamp = value;
            }
        }

        public string Calibration
        {
            get
            {
                return _calibration;
            }
            set
            {
                _calibration = value;
            }
        }

        public List<Annotation> Annotations
        {
            get
            {
                return _annotations;
            }
            set
            {
                // A null assignment is replaced by an empty list.
                _annotations = value ?? new List<Annotation>();
            }
        }

        [ScriptIgnore]
        public string ProjectName
        {
            get { return _projectName; }
            set { _projectName = value; }
        }

        [ScriptIgnore]
        public int ImageCount
        {
            get { return _imageCount; }
            set { _imageCount = value; }
        }

        /// <summary>
        /// Serializes the public properties with JavaScriptSerializer and writes them as UTF-8 text
        /// to path, replacing any existing file; ProjectName and ImageCount are skipped through
        /// ScriptIgnore.
        /// </summary>
        public void Save(string path)
        {
            var result = new StringBuilder();
            var serializer = new JavaScriptSerializer();
            serializer.Serialize(this, result);
            File.WriteAllText(path, result.ToString(), Encoding.GetEncoding("utf-8"));
        }

        /// <summary>
        /// Writes indent levels of four spaces, then the key as raw text and a newline; it adds no
        /// quotes.
        /// </summary>
        void AddBracket(StringBuilder result, int indent, String key)
        {
            while (indent-- > 0)
            {
                result.Append("    ");
            }
            result.Append(key);
            result.AppendLine();
        }
        /// <summary>
        /// Same indentation as AddBracket, but wraps the key in double quotes.
        /// </summary>
        void AddHalfLine(StringBuilder result, int indent, String key)
        {
            while (indent-- > 0)
            {
                result.Append("    ");
            }
            result.Append("\"");
            result.Append(key);
            result.Append("\"");
            result.AppendLine();
        }

        /// <summary>
        /// Writes an indented "key" : "value" line; a null value becomes an empty string, and the
        /// trailing comma is added unless hasComma is false.
        /// </summary>
        void AddLine(StringBuilder result, int indent, String key, String value, bool hasComma = true)
        {
            while (indent-- > 0)
            {
                result.Append("    ");
            }
            result.Append("\"");
            result.Append(key);
            result.Append("\" : \"");
            result.Append(value ?? "");
            result.Append("\"");
            if (hasComma)
            {
                result.Append(",");
            }
            result.AppendLine();
        }

        // increments the image count to the next value and returns the new image name
        public string NextImageName()
        {
            // Example: number 7 becomes 8 and "0008" is returned; the stored number changes, so
            // each call advances it.
            _imageCount++;
            return ImageName;
        }

        // adds one to the value appended to the image name and returns the new name
        public static String NextImageWithMarkupName(String imageName)
        {
            // Only trailing digits count: "Imm_0009" gives 9 and returns "Imm_0010"; with no
            // trailing digits, or digits beyond int range, TryParse leaves 0 and the result is
            // "Imm_0001".
            String value = Regex.Match(imageName, @"\d+$").Value;
            int intValue = 0;
            Int32.TryParse(value, out intValue);

            intValue++;

            return IMAGE_WITH_MARKUP_NAME_PREFIX + intValue.ToString("D4");
        }

        public void AddAnnotation(Annotation annot)
        {
            // Appends without checks; a null or zero-size annotation saved this way is dropped by
            // RemoveInvalidData on the next load.
            _annotations.Add(annot);
        }
    }
}
