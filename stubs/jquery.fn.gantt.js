/* Stand-in for the jQuery Gantt plugin, which no registry serves: a plain renderer of the chart data.
   $(el).gantt({ source: [{ name, desc, url, values: [{ from, to, label, customClass, url }] }],
                 startingHour, endingHour })
   draws one row per room and, on an hour scale from startingHour to endingHour, each meeting as a bar
   in its customClass colour. Dates are "/Date(ms)/", placed by their UTC hours. */
(function ($) {
    function hours(date) {
        var d = new Date(parseInt(date.slice(6), 10));
        return d.getUTCHours() + d.getUTCMinutes() / 60;
    }
    function text(value) {
        return $("<div/>").text(value == null ? "" : value).html();
    }
    $.fn.gantt = function (options) {
        var start = options.startingHour, span = Math.max(options.endingHour - start, 1);
        var html = "<table><tr><th></th><th><div class=\"ganttRow\">";
        for (var h = start; h < start + span; h++)
            html += "<span style=\"position:absolute;left:" + (h - start) * 100 / span + "%\">" + h + ":00</span>";
        html += "</div></th></tr>";
        $.each(options.source, function (i, room) {
            html += "<tr><td class=\"ganttRoom\"><a href=\"" + text(room.url) + "\" title=\"" + text(room.desc) + "\">" + text(room.name) + "</a></td><td><div class=\"ganttRow\">";
            $.each(room.values || [], function (j, meeting) {
                var from = hours(meeting.from), to = hours(meeting.to);
                html += "<a class=\"ganttBar\" href=\"" + text(meeting.url) + "\" title=\"" + text(meeting.label) + "\" style=\"left:" + (from - start) * 100 / span +
                    "%;width:" + (to - from) * 100 / span + "%;background:" + text(meeting.customClass) + "\">" + text(meeting.label) + "</a>";
            });
            html += "</div></td></tr>";
        });
        return this.html(html + "</table>");
    };
})(jQuery);
