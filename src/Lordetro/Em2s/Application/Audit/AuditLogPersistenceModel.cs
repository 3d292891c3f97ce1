/*
 * Shape of one audit log row stored through Entity Framework Core, with init-only properties so
 * values are set only when the object is created.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lordetro.Em2s.Application.Audit
{
    internal class AuditLogPersistenceModel
    {
        /// <summary>
        /// The database generates the identity Id on insert, so new entries leave it unset.
        /// </summary>
        [Column(Order = 0), Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        internal int Id { get; init; }
        /// <summary>
        /// Each string property defaults to empty rather than null.
        /// </summary>
        internal string User { get; init; } = string.Empty;
        internal DateTime LogTime { get; init; }
        internal string CategoryKey { get; init; } = string.Empty;
        internal string ActionKey { get; init; } = string.Empty;
        internal string JsonParameters { get; init; } = string.Empty;
    }
}
