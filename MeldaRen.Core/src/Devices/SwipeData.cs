/*
 * Splits raw magnetic-stripe swipe text into up to three tracks. It finds the start, separator and
 * end characters by their first occurrence and chooses a layout from their order. Track one runs
 * from '%' to '?', and tracks two and three run from ';' to '?'. Text that fits no expected layout
 * is stored whole in TrackTwo. Parsing happens once in the constructor; the track properties are
 * read-only and empty when nothing was found.
 */
using System;

namespace MeldaRen.Core.Devices
{
    /// <summary>
    /// An object representation of raw swipe card data.
    /// </summary>
    public class SwipeData
    {
        const char TRACK_ONE_START_BYTE = '%';
        const char TRACK_ONE_FIELD_SEPERATOR_BYTE = '^';
        /// <summary>
        /// Track one and track two both end with '?', so the first '?' in the text is track one's
        /// end only when track one comes first.
        /// </summary>
        const char TRACK_ONE_END_BYTE = '?';
        const char TRACK_TWO_START_BYTE = ';';
        const char TRACK_TWO_FIELD_SEPERATOR_BYTE = '=';
        const char TRACK_TWO_END_BYTE = '?';
        const char TRACK_THREE_START_BYTE = ';';
        const char TRACK_THREE_FIELD_SEPERATOR_BYTE = '=';
        const char TRACK_THREE_END_BYTE = '?';
      
        private string _trackOne = String.Empty;
        private string _trackTwo = String.Empty;
        private string _trackThree = String.Empty;
        #region Constructors
        

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="swipeData">The raw swipe data.</param>
        public SwipeData(string swipeData)
        {
            // Empty input leaves all three tracks empty. Null input throws on the Length check.
            if (swipeData.Length > 0)
            {
                MineTrackInformation(swipeData);
            }
        }

        #endregion

        public string TrackOne
        {
            get { return _trackOne; }
        }
        public string TrackTwo
        {
            get { return _trackTwo; }
        }
        public string TrackThree
        {
            get { return _trackThree; }
        }

        private void MineTrackInformation(string swipeData)
        {
            // indexes
            int trackOneStart = swipeData.IndexOf(TRACK_ONE_START_BYTE.ToString());
            int trackOneFieldSeperator = swipeData.IndexOf(TRACK_ONE_FIELD_SEPERATOR_BYTE.ToString());
            int trackOneEnd = swipeData.IndexOf(TRACK_ONE_END_BYTE.ToString());
            int trackTwoStart = swipeData.IndexOf(TRACK_TWO_START_BYTE.ToString());
            int trackTwoFieldSeperator = swipeData.IndexOf(TRACK_TWO_FIELD_SEPERATOR_BYTE.ToString());
            int trackTwoEnd = 0;

            // sort out nested start bytes
            if (trackOneEnd > trackTwoStart)
            {
                trackTwoEnd = trackOneEnd;
            }
            else
            {
                trackTwoEnd = swipeData.IndexOf(TRACK_ONE_END_BYTE.ToString(), trackOneEnd + 1);
            }

            // start of track one and two found and end of track two found
            if (!(trackOneStart < 0 || trackOneEnd < 0 || trackTwoStart < 0 || trackTwoEnd < 0))
            {
                // the standard infamous mag stripe card swipin'
                if (trackOneStart < trackOneEnd && trackOneEnd < trackTwoStart)
                {
                    _trackOne = swipeData.Substring(trackOneStart + 1, trackOneEnd - trackOneStart - 1);
                    _trackTwo = swipeData.Substring(trackTwoStart + 1, trackTwoEnd - trackTwoStart - 1);

                    // check track three
                    if (trackTwoEnd + 1 < swipeData.Length)
                    {
                        // Track three is searched only after track two's end, so the ';' that
                        // starts track two is not counted again.
                        int trackThreeStart = swipeData.IndexOf(TRACK_THREE_START_BYTE.ToString(), trackTwoEnd + 1);
                        int trackThreeEnd = swipeData.IndexOf(TRACK_THREE_END_BYTE.ToString(), trackTwoEnd + 1);

                        if (trackThreeStart >= 0 && trackThreeEnd > trackThreeStart)
                        {
                            _trackThree = swipeData.Substring(trackThreeStart + 1, trackThreeEnd - trackThreeStart - 1);
                        }
                    }


                }
                else // error
                {
                    // All four markers exist but are not in '%' … '?' … ';' order, so the raw text
                    // is kept unparsed.
                    _trackTwo = swipeData;
                }
            }
            // check track one
            else if (trackOneStart < trackOneEnd && trackOneStart >= 0)
            {
                _trackOne = swipeData.Substring(trackOneStart + 1, trackOneEnd - trackOneStart - 1);
            }
            // check track two
            else if (trackTwoStart >= 0 && trackTwoEnd >= 0)
            {
                if (trackTwoFieldSeperator >= 0)
                {
                    if (trackTwoStart < trackTwoEnd && trackTwoFieldSeperator > trackTwoStart && trackTwoFieldSeperator < trackTwoEnd)
                    {
                        // Example: ";456=789?" has ';' at 0, '=' at 4 and '?' at 8, which gives
                        // TrackTwo "456=789".
                        _trackTwo = swipeData.Substring(trackTwoStart + 1, trackTwoEnd - trackTwoStart - 1);
                    }
                    else
                    {
                        _trackTwo = swipeData;
                    }
                }
                else
                {
                // no field seperator found
                    if (trackTwoStart < trackTwoEnd)
                    {
                        _trackTwo = swipeData.Substring(trackTwoStart + 1, trackTwoEnd - trackTwoStart - 1);
                    }
                    else
                    {
                        _trackTwo = swipeData;
                    }
                }
            }
            else
            {
                // No usable markers were found, so the whole input becomes TrackTwo.
                _trackTwo = swipeData;
            }
        }        
    }
}
