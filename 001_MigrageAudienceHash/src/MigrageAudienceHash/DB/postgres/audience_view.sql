-- The table that 001 reads (its TimeScaleDbSchema setting names it).
CREATE TABLE IF NOT EXISTS public.audience_view
(
    "time" timestamp NOT NULL,
    place_id bigint,
    campaign_id bigint,
    page_code text,
    audiencies text
);
