/*
 * Maps a comment attached to an entity to the EntityComment table in the em2s schema. Category,
 * title, content and target entity id are required. It also holds an optional time window and
 * audit fields for creator, last author and dates.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lordetro.Em2s.Application.EntityComment
{
    [Table("EntityComment", Schema = "em2s")]
    internal record EntityCommentDb
    {
        [Key]
        public Guid Id { get; init; }
        [Required]
        public string Category { get; set; } = string.Empty;
        [Required]
        public string Title { get; set; } = string.Empty;
        [Required]
        public string Content { get; set; } = string.Empty;
        [Required]
        public Guid EntityId { get; set; }
        /// <summary>
        /// Both bounds are nullable, so a comment may have one bound, both, or no time window.
        /// </summary>
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        [Required]
        [MaxLength(200)]
        public string CreatedBy { get; set; } = string.Empty;
        [Required]
        public DateTime CreatedDate { get; set; }
        [Required]
        [MaxLength(200)]
        public string LastAuthor { get; set; } = string.Empty;
        public DateTime? ModifiedAt { get; set; }
    }
}
