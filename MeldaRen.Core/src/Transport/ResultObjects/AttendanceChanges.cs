/*
 * Carries one batch of attendance records with row counts, a run id, whether more rows are
 * pending, and the outcome, all as public fields.
 */
using System;
using MeldaRen.Core.Interfaces;

namespace MeldaRen.Core.Transport.ResultObjects
{
    [Serializable]
    public class AttendanceChanges
    {    
        public AttendanceForIM[] Attendances;
        public int RowsReturned = 0;
        public int totalPendingRows = 0;
        public int runId = 0;
        public bool furtherRowsPending = false;
        public SuccessFailureWithMessage Result = null;
    }
}
