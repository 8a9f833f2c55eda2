/*
 * Wraps a family instance and decides which orientation vector stands for its connection
 * direction, and with which sign. Both choices come from ElementInserRules in the constructor.
 * GetConnectionOrientation returns that signed vector. PointConnectorToDirection flips facing or
 * hand when the requested direction is exactly opposite to it and calls AfterFlip after a
 * successful flip. Any direction that is neither equal nor opposite leaves the instance unchanged,
 * since nothing here rotates it.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.InsertElements
{
    /// <summary>
    /// Helper class to efficiently orient family instances 
    /// to get desired connector directions
    /// </summary>
    public class RotatedFamilyAndConnection
    {
        private FamilyInstance _fi;
        /// <summary>
        /// Only its sign is used, to pick whether the orientation vector or its negation is the
        /// connection direction.
        /// </summary>
        private double _connectionRotatedAngle;
        /// <summary>
        /// flip facing 
        /// determines wheather hand
        /// or facing should be used
        /// when orienting family isntance
        /// </summary>
        private bool _flipFacing = true;

        /// <summary>
        /// With a null instance the defaults stay: facing mode and angle 0.
        /// </summary>
        public RotatedFamilyAndConnection(FamilyInstance fi)
        {
            _fi = fi;
            if (fi != null)
            {
                _flipFacing = ElementInserRules.FlipFacingOrHand(fi);
                _connectionRotatedAngle = ElementInserRules.GetConectionRotatedAngle(fi);
            }
        }

        public XYZ GetConnectionOrientation()
        {
            try
            {
                // An angle of zero counts as positive in facing mode and as negative in hand mode,
                // so both modes return the unnegated vector for zero.
                if (_flipFacing)
                {
                    if (_connectionRotatedAngle >= 0)
                        return _fi.FacingOrientation;
                    if (_connectionRotatedAngle < 0)
                        return _fi.FacingOrientation.Negate();
                }
                else
                {
                    if (_connectionRotatedAngle <= 0)
                        return _fi.HandOrientation;
                    else if (_connectionRotatedAngle > 0)
                        return _fi.HandOrientation.Negate();
                }


            }
            catch { }
            // Reached only when the angle is NaN, which fails every comparison above, or when
            // reading an orientation threw.
            return _fi.FacingOrientation;
        }

        /// <summary>
        /// Example in facing mode with angle 0.5, facing (1,0,0) and direction (-1,0,0): the
        /// direction differs from facing but its negation matches, so the facing is flipped and
        /// AfterFlip runs if flipFacing returns true.
        /// </summary>
        public void PointConnectorToDirection(XYZ direction)
        {
            try
            {
                if (_flipFacing)
                {
                    // polarity on taking facing 
                    if (_connectionRotatedAngle >= 0)
                    {
                        if (!direction.IsAlmostEqualTo(_fi.FacingOrientation))
                            if (direction.Negate().IsAlmostEqualTo(_fi.FacingOrientation))
                            {
                                if (_fi.flipFacing())
                                    ElementInserRules.AfterFlip(_fi);
                            }
                    }
                    else if (_connectionRotatedAngle < 0)
                    {

                        // For a negative angle the target is the negated facing, so a flip is
                        // needed when the direction equals the facing itself.
                        if (!direction.IsAlmostEqualTo(_fi.FacingOrientation.Negate()))
                            if (direction.IsAlmostEqualTo(_fi.FacingOrientation))
                            {
                                if (_fi.flipFacing())
                                    ElementInserRules.AfterFlip(_fi);
                            }
                    }
                }// polarity on hand 
                else
                {
                    if (_connectionRotatedAngle <= 0)
                    {
                        if (!direction.IsAlmostEqualTo(_fi.HandOrientation))
                            if (direction.Negate().IsAlmostEqualTo(_fi.HandOrientation))
                            {
                                if (_fi.flipHand())
                                    ElementInserRules.AfterFlip(_fi);
                            }
                    }
                    else if (_connectionRotatedAngle > 0)
                    {
                        // For a positive angle in hand mode the target is the negated hand vector,
                        // so a direction equal to the hand vector triggers the flip.
                        if (!direction.IsAlmostEqualTo(_fi.HandOrientation.Negate()))
                            if (direction.IsAlmostEqualTo(_fi.HandOrientation))
                            {
                                if (_fi.flipHand())
                                    ElementInserRules.AfterFlip(_fi);
                            }
                    }
                }


            }
            catch { }

        }

    }

}
