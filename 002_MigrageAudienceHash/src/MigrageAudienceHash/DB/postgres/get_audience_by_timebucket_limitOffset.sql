-- The table that 002 reads through the function below.
CREATE TABLE IF NOT EXISTS public.audience_timebucket
(
    "time" timestamp NOT NULL,
    place_id bigint,
    campaign_id bigint,
    page_code text,
    audiencies text
);

-- One page of the rows with start <= "time" < end; pageIndex counts pages of pageSize rows.
CREATE OR REPLACE FUNCTION public.get_audience_by_timebucket_limitOffset(
    p_start timestamp, p_end timestamp, p_page_index integer, p_page_size integer)
RETURNS TABLE (place_id bigint, campaign_id bigint, page_code text, audiencies text)
LANGUAGE sql STABLE
AS $$
    SELECT t.place_id, t.campaign_id, t.page_code, t.audiencies
    FROM public.audience_timebucket t
    WHERE t."time" >= p_start AND t."time" < p_end
    ORDER BY t."time", t.place_id, t.campaign_id, t.page_code, t.audiencies
    LIMIT p_page_size OFFSET p_page_index * p_page_size;
$$;
